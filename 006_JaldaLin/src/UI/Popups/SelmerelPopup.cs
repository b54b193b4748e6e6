/*
 * Styles the base popup with the app's small font and standard heights. It also slides the popup's
 * parent up when the on-screen keyboard appears and back down when it hides.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelPopup : BasePopup
    {
        public SelmerelPopup()
        {
            _title.FontSize = SelmerelSizes.Small;
            _title.HeightRequest = SelmerelSizes.StandardHeight;

            _buttons.HeightRequest = SelmerelSizes.StandardHeight;
            _content.Padding = SelmerelSizes.Small;
        }

        protected override Button CreateButton(string text, EventHandler clicked)
        {
            var btn = base.CreateButton(text, clicked);
            btn.FontSize = SelmerelSizes.Small;
            return btn;
        }

        private void TranslateY(double y)
        {
            var parent = Parent as View;
            // The parent view moves, not the popup itself, animated over 500 ms with cubic
            // ease-out.
            parent.TranslateTo(0, y, 500, Easing.CubicOut);
        }

        protected void OnKeyboardShow()
        {
            TranslateY(-SelmerelSizes.ShowKeyboardTranslation);
        }

        protected void OnKeyboardHide()
        {
            // Returns to an absolute 0 rather than reversing an offset, so repeated shows and
            // hides do not add up.
            TranslateY(0);
        }
    }
}
