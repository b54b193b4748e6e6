/*
 * A popup that shows Message in a word-wrapped white label. It has one localized OK button, which
 * sets the result to OK and then closes the popup.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public class MessagePopup : BasePopup
	{
		protected Label _message;

		public string Message
		{
			get { return _message.Text; }
			set { _message.Text = value; }
		}

		public MessagePopup()
		{
			Content = _message = new Label
			{
				Margin = 4,
				LineBreakMode = LineBreakMode.WordWrap,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = Color.White
			};

			AddButton(Localization.Current.general_ok).Clicked += (a, b) => { PopupResult = PopupResult.OK; Close(); };
		}
	}
}
