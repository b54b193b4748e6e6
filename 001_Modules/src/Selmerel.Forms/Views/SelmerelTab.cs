using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// One tab of a SelmerelTabContainer: told when it is shown and hidden.
    /// </summary>
    public abstract class SelmerelTab : ContentView
    {
        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }
    }
}
