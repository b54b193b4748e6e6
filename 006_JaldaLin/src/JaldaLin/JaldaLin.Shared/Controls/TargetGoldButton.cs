/*
 * A GoldButton that shows a target's icon, titled with its name, next to a small silver
 * description label; both are handed to Init. A click raises TargetSelected with the target given
 * to the constructor. Description can only be written, and it only sets the label text.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public class TargetGoldButton : GoldButton
	{
		private readonly Label _descriptionLabel;
		private readonly ITarget _target;

		public string Description
		{
			set
			{
				_descriptionLabel.Text = value;
			}
		}

		public event System.Action<ITarget> TargetSelected;

		public TargetGoldButton(ITarget target)
		{
			_target = target;

			var icon = new SkiaTargetIcon
			{
				BorderSize = SelmerelSizes.EffectRendererBorder,
				WithTitle = true,
				TitleText = target.Name,
				IsFillFrame = true,
				IsIconStretched = Device.Idiom == TargetIdiom.Phone
			};
			icon.SetTarget(target);

			_descriptionLabel = new SelmerelLabel
			{
				TextColor = Color.Silver,
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = SelmerelSizes.Micro
			};

			Init(icon, _descriptionLabel);
		}

		protected override void OnClicked()
		{
			TargetSelected?.Invoke(_target);
		}

	}
}
