using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelPopup : BasePopup
    {
        public SelmerelPopup()
        {
            _title.FontSize = App.Sizes.Small;
            _title.HeightRequest = App.Sizes.PopupHeaderHeight;

            _buttons.HeightRequest = App.Sizes.PopupHeaderHeight;
            _content.Padding = App.Sizes.Small;
        }

        protected override Button CreateButton(string text, EventHandler clicked)
        {
            var btn = base.CreateButton(text, clicked);
            btn.FontSize = App.Sizes.Small;
            return btn;
        }

        private void TranslateY(double y)
        {
            var parent = Parent as View;
            parent.TranslateTo(0, y, 500, Easing.CubicOut);
        }

        protected void OnKeyboardShow()
        {
            TranslateY(-App.Sizes.ShowKeyboardTranslation);
        }

        protected void OnKeyboardHide()
        {
            TranslateY(0);
        }
    }
}
