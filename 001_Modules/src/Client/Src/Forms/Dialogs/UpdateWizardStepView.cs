using Xamarin.Forms;

namespace JaldaLin
{
    public abstract class UpdateWizardStepView : Grid
    {
        public string Title { get; protected set; }

        protected UpdateWizardView Wizard { get; private set; }

        public void Init(UpdateWizardView wizard)
        {
            Wizard = wizard;
        }

        public virtual void OnAppearing()
        {
        }
    }
}
