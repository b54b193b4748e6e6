/*
 * Button that flashes the accent color on touch when it is both enabled and TouchEffectEnabled,
 * and can fade back to InactiveColor.
 */
using Xamarin.Forms;
using JaldaLin;

namespace JaldaLin
{
	public partial class TextButton : TouchButton
	{
		public object Tag { get; set; }

		public bool TouchEffectEnabled { get; set; }

		public TextButton() : base()
		{

		}

		public override void OnTouchBegin()
		{
			if (IsEnabled && TouchEffectEnabled)
			{
				BackgroundColor = SelmerelColors.AccentColor;
			}
			// The accent change comes first; the base call then runs TouchBeginAction.
			base.OnTouchBegin();
		}

		protected virtual void OnButtonTouchEnd()
		{
			this.ColorTo(BackgroundColor, InactiveColor, color => BackgroundColor = color, 250);
		}
	}
}
