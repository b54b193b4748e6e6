/*
 * Shows an IProgram as an effect icon: assigning Program, directly or through a binding, fires the
 * change callback, which renders that program or resets the icon when the new value is null or not
 * an IProgram.
 */
using Selmerel;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ProgramIconView : SkiaEffectIcon
    {
        private static void OnProgramChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            SkiaEffectIcon view = (SkiaEffectIcon)bindable;
            // A hidden view ignores the change entirely, so a program assigned while IsVisible is
            // false is not rendered later by this callback.
            if (!view.IsVisible)
            {
                return;
            }
            IProgram program = newvalue as IProgram;
            if (program != null)
            {
                view.RenderFromProgram(program);
                return;
            }
            view.ResetProgram();
        }

        public IProgram Program
        {
            get => (IProgram)GetValue(ProgramProperty);
            set => SetValue(ProgramProperty, value);
        }

        public static readonly BindableProperty ProgramProperty =
            BindableProperty.Create(
                "Program",
                typeof(IProgram),
                typeof(ProgramIconView),
                null,
                BindingMode.OneWay,
                null,
                OnProgramChanged);
    }
}
