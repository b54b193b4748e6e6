/*
 * Pairs a label with a control of type T so both can be switched together: disabling dims both to
 * 0.7 opacity and disables only the control, and enabling restores full opacity; UpdateLabel is an
 * empty virtual hook.
 */
using Selmerel.UI.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayerControlPair<T> where T : View
    {
        public DoubleLabel Label;
        public T Control;

        public bool IsEnabled
        {
            set
            {
                if (value)
                {
                    Label.Opacity = 1;
                    Control.Opacity = 1;
                    Control.IsEnabled = true;
                }
                else
                {
                    Label.Opacity = 0.7;
                    Control.Opacity = 0.7;
                    Control.IsEnabled = false;
                }
            }
        }

        public virtual void UpdateLabel()
        {
        }
    }
}
