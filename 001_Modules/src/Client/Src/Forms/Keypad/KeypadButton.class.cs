/*
 * App button usable as a keypad button: the interface's Text and IsEnabled map onto the control's
 * own, plus a shortcut and a token.
 */
using JaldaLin.Keypad;

namespace JaldaLin
{
    public class KeypadButton : SelmerelButton, IKeypadButton
    {
        string IKeypadButton.Text { get => Text; set => Text=value; }
        bool IKeypadButton.IsEnabled { get => base.IsEnabled; set => base.IsEnabled = value; }
        public string Shortcut { get; set; }
        public Token Token { get; set; }
    }
}
