// Stand-in for ZXing.Net.Mobile's Forms overlay (ZXing.Net.Mobile.Forms.ZXingDefaultOverlay): the text over the
// camera picture and the flash button.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingDefaultOverlay : Grid
    {
        public delegate void FlashButtonClickedDelegate(Button sender, EventArgs e);

        public event FlashButtonClickedDelegate FlashButtonClicked;

        private readonly Label _topText = new Label();
        private readonly Button _flash = new Button { Text = "Flash", IsVisible = false };

        public ZXingDefaultOverlay()
        {
            _flash.Clicked += (s, e) => FlashButtonClicked?.Invoke(_flash, e);
            Children.Add(_topText);
            Children.Add(_flash);
        }

        public string TopText
        {
            get => _topText.Text;
            set => _topText.Text = value;
        }

        public bool ShowFlashButton
        {
            get => _flash.IsVisible;
            set => _flash.IsVisible = value;
        }
    }
}
