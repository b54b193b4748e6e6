/*
 * Skia tile showing one target with its name as the title. A touch effect highlights it while
 * pressed, and a click passes the target to the callback, which TargetGrid uses to raise
 * TileClicked.
 */
using System;
using JaldaLin;
using Xamarin.Forms;

namespace JaldaLin
{
	public class TargetGridTile : SkiaTargetIcon
	{
		private readonly ITarget _target;
		private readonly TouchEffect _effect;
		private readonly Action<ITarget> _callback;
		private Color _backgroundColor;

		public TargetGridTile(ITarget target, Action<ITarget> callback)
		{
			_target = target;
			_callback = callback;

			BorderSize = SelmerelSizes.EffectRendererBorder;

			WithTitle = true;
			TitleText = target.Name;
			IsFillFrame = true;
			// Icons are stretched only on phones.
			IsIconStretched = Device.Idiom == TargetIdiom.Phone;
			SetTarget(target);

			_effect = new TouchEffect();
			_effect.Clicked += ClickedHandler;
			_effect.TouchAction += TouchActionHandler;
			Effects.Add(_effect);
		}

		void ClickedHandler()
		{
			_callback.Invoke(_target);
		}

		void TouchActionHandler(object sender, TouchActionEventArgs e)
		{
			switch (e.Type)
			{
				case TouchActionType.Pressed:
					// Saves the current background so that a release, a cancel or an Android move
					// restores it exactly.
					_backgroundColor = BackgroundColor;
					BackgroundColor = SelmerelColors.AccentColor;
					break;

				case TouchActionType.Released:
				case TouchActionType.Cancelled:
					BackgroundColor = _backgroundColor;
					break;
			}

			// On Android, any move also ends the highlight.
			if (Device.RuntimePlatform == Device.Android && e.Type == TouchActionType.Moved)
			{
				BackgroundColor = _backgroundColor;
			}
		}
	}
}
