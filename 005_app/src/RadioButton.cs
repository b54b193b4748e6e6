/*
 * Radio button states, where Normal is an alias with the same value as Unselected, plus a contract
 * for a control with a settable selection flag.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public enum RadioButtonState
    {
        Selected,
        Unselected,
        Normal = Unselected
    }

    public interface IRadioButton
    {
        bool IsSelected { get; set; }
    }
}
