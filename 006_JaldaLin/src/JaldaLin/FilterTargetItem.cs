/*
 * Filter tile that draws a target icon, with an optional title, and carries an integer Value for
 * the controller. Selected maps straight onto the icon's IsSelected. A touch effect is attached
 * only when a click handler is given, so tiles built without one get no click handling; a click
 * passes the tile itself to the handler.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin {
	public class FilterTargetItem : SkiaTargetIcon, IFilterItem {
		public int Value { get; }

		public bool Selected {
			get => IsSelected;
			set => IsSelected = value;
		}

		private TouchEffect _effect;
		private readonly Action<IFilterItem> _clickedHandler;

		public FilterTargetItem(
			ITarget target,
			int value,
			double size,
			Action<IFilterItem> clickedHandler = null,
			bool withTitle = true) {

			WidthRequest = HeightRequest = size;

			BorderSize = App.Sizes.EffectRendererBorder;

			WithTitle = withTitle;
			TitleText = target.Name;
			IsFillFrame = true;
			IsIconStretched = true;

			Value = value;
			_clickedHandler = clickedHandler;
			SetTarget(target);

			if (clickedHandler != null) {
				_effect = new TouchEffect();
				_effect.Clicked += OnClick;
				Effects.Add(_effect);
			}
		}

		private void OnClick() {
			_clickedHandler?.Invoke(this);
		}
	}
}
