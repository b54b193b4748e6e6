using Xamarin.Forms;

namespace JaldaLin {
    public class SelmerelProgressPopup : BasePopup {
        private readonly Label _message;

        public string Message {
            set {
                _message.Text = value;
            }
        }

        public SelmerelProgressPopup() {
            Title = Localization.Current.general_jaldalin;
            IsModal = true;

            _message = new Label {
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "..."
            };
            Content = _message;
        }
    }
}
