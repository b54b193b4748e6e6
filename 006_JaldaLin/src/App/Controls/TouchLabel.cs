/*
 * Label that turns the accent color while pressed when enabled, fades back to InactiveColor on
 * release or cancel, and re-raises taps as Clicked.
 */
using System;
using Xamarin.Forms;
using JaldaLin;

namespace JaldaLin
{
	public partial class TouchLabel : SelmerelLabel
	{

		public event Action Clicked;

		protected readonly TouchEffect _touch;

		void ClickedHandler()
		{
			Clicked?.Invoke();
		}

		void TouchActionHandler(object sender, TouchActionEventArgs args)
		{
			// Touch types other than these three leave the color unchanged.
			switch (args.Type)
			{
				case TouchActionType.Pressed:

					OnTouchBegin();

					break;
				case TouchActionType.Released:
				case TouchActionType.Cancelled:

					OnTouchEnd();

					break;
			}
		}

		void OnTouchBegin()
		{
			if (IsEnabled)
			{
				BackgroundColor = SelmerelColors.AccentColor;
			}
		}

		void OnTouchEnd()
		{
			this.ColorTo(BackgroundColor, InactiveColor, color => BackgroundColor = color, 250);
		}
	}
}
