/*
 * Shows one dismissible hint as a white rounded bubble holding the hint text and a close icon,
 * with an arrow that can point at an optional anchor. The view starts fully transparent. Each size
 * allocation is passed to SizeAllocatedMixin, and the interface callback then finds the anchor,
 * moves the bubble above or below it, aims the arrow, and only then makes the view opaque. Tapping
 * the close icon hands the view to HintsMixin.CloseHint.
 */
using System.Diagnostics;
using Xamarin.Forms;

namespace JaldaLin {
	public class HintView : Grid, ISizeAllocatedMixinClient {

		public Hint Hint { get; }

		/// <summary>
		/// The anchor is either a string looked up by name on the owning page or a View used
		/// directly; any other value, including null, leaves the hint unanchored with no arrow.
		/// </summary>
		private readonly object _anchor;

		private readonly Image _arrow;

		/// <summary>
		/// Twice the standard spacing. It is both the arrow's height and the gap kept between the
		/// anchor and the bubble; the arrow is drawn 1.6 times as wide.
		/// </summary>
		private readonly double ArrowHeight;

		private readonly SizeAllocatedMixin _sizer;

		private readonly HintsMixin _mixin;

		public HintView(HintsMixin mixin, Hint hint, object anchor = null) {
			ArrowHeight = SelmerelSizes.Spacing * 2;
			_mixin = mixin;
			Hint = hint;
			_anchor = anchor;
			_sizer = new SizeAllocatedMixin(this, 20);
			// Stays invisible until UpdateHintPosition has placed it, so the bubble never flashes
			// at its unpositioned spot.
			Opacity = 0;
			ColumnSpacing = 0;
			RowSpacing = 0;
			HorizontalOptions = LayoutOptions.Fill;
			VerticalOptions = LayoutOptions.Start;
			InputTransparent = false;
			ColumnDefinitions = new ColumnDefinitionCollection {
				new ColumnDefinition {
					Width =GridLength.Star
				},
				new ColumnDefinition {
					Width = SelmerelSizes.StandardHeight
				}
			};
			RowDefinitions = new RowDefinitionCollection {
				new RowDefinition{Height = GridLength.Auto}
			};
			// This input-transparent Button spans both columns and serves only as the bordered,
			// rounded background behind the label.
			Button bg = new Button() {
				BackgroundColor = SelmerelColors.White,
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				CornerRadius = (int)SelmerelScale.ButtonsCornerRadius,
				BorderColor = SelmerelColors.SilverColor,
				BorderWidth = 1,
				InputTransparent = true
			};
			SelmerelLabel label = new SelmerelLabel {
				LineBreakMode = LineBreakMode.WordWrap,
				MaxLines = -1,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Fill,
				TextColor = SelmerelColors.Black,
				Margin = SelmerelSizes.Spacing,
				Text = HintToString(Hint)
			};
            Image close = new Image {
                BackgroundColor = SelmerelColors.Transparent,
                VerticalOptions = LayoutOptions.Start,
                Source = ResourceHelper.GetImageSource("ic_action_cancel_light.png"),
                HeightRequest = SelmerelSizes.StandardHeight,
                WidthRequest = SelmerelSizes.StandardHeight
            };
            _arrow = new Image {
                Source = ResourceHelper.GetImageSource("arrow_up_white.png"),
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = ArrowHeight,
                WidthRequest = ArrowHeight*1.6,
				Aspect = Aspect.Fill,
			};
			
			close.GestureRecognizers.Add(new TapGestureRecognizer {
				
				Command = new Command(() => { mixin.CloseHint(this); }),
			});
			Children.Add(bg,0,0);
			Children.Add(label,0,0);
			Children.Add(close,1,0);
			// Added last so it draws above the bubble. It spans both columns so that its
			// TranslationX, measured from the left edge, can reach any point across the hint.
			Children.Add(_arrow,0,0);
			Grid.SetColumnSpan(_arrow, 2);
			Grid.SetColumnSpan(bg, 2);
		}

		/// <summary>
		/// Hides the view and detaches it from a Grid or StackLayout parent; under any other parent
		/// it is only hidden.
		/// </summary>
		public void Close() {
			IsVisible = false;
			if (Parent is Grid grid) {
				grid.Children.Remove(this);
			}
			else {
				if (Parent is StackLayout layout) {
					layout.Children.Remove(this);
				}
			}
		}

		protected override void OnSizeAllocated(double width, double height) {
			base.OnSizeAllocated(width, height);
			_sizer.OnSizeAllocated();
		}

		/// <summary>
		/// Example with page height 800: an anchor at Y 100 with height 40 is in the upper half, so
		/// the bubble goes below it at 100 + 40 + ArrowHeight. An anchor at Y 600 puts the bubble
		/// above it at 600 - ArrowHeight - Height. That uses the hint's current Height, which is
		/// why this runs again on every size allocation.
		/// </summary>
		private void UpdateHintPosition() {
			View target = null;
			var page = this.GetSuperParent<Page>();
			if (_anchor is string s) {
				target = page.FindChild(s) as View;
				if (target == null) {
					Debugger.Break();
				}
			} else {
				if (_anchor is View anchorView) {
					target = anchorView;
				}
			}
			
			// With no target (an unknown name, null or an unsupported anchor), the hint stays
			// where layout put it, with the arrow hidden.
			if(target == null) {
				_arrow.IsVisible = false;
				Opacity = 1;
				return;
			}

			var location = target.GetLocationOnPage();
			bool isDown = location.Y < page.Height / 2;
			double y;
			if (isDown) {
				y = location.Y + target.Height + ArrowHeight;
			} else {
				y = location.Y - ArrowHeight - Height;
			}
			TranslationY = y;
			// Centres the arrow on the anchor: an anchor at X 50 with width 100 and an arrow 25.6
			// wide gives 50 + 50 - 12.8 = 87.2.
			double x = location.X + target.Width / 2 - _arrow.Width / 2;
			UpdateArrowPosition(isDown, x);
			Opacity = 1;
		}

		/// <summary>
		/// Below the anchor, the arrow sits at the top edge pointing up. Above the anchor, it sits
		/// at the bottom edge and is mirrored with ScaleY -1. Shifting it out by ArrowHeight - 1
		/// leaves a one-unit overlap with the bubble's edge.
		/// </summary>
		private void UpdateArrowPosition(bool isDown, double x) {
			if (isDown) {
				_arrow.VerticalOptions = LayoutOptions.Start;
				_arrow.TranslationY = -ArrowHeight+1;
				_arrow.ScaleY = 1;
			}
			else {
				_arrow.VerticalOptions = LayoutOptions.End;
				_arrow.TranslationY = ArrowHeight-1;
				_arrow.ScaleY = -1;
			}
			_arrow.TranslationX = x;
		}

		/// <summary>
		/// Maps each Hint to its text, mostly from the current localization. Three layer hints
		/// return fixed English text, and an unlisted value breaks into an attached debugger and
		/// yields an empty string.
		/// </summary>
		private static string HintToString(Hint hint) {
			switch (hint) {
				case Hint.HINT_PROGRAMS:
					return JaldaLin.Localization.Current.hint_programs;
				case Hint.HINT_EDITOR:
					return JaldaLin.Localization.Current.hint_editor;
				case Hint.HINT_CLOSE_COLORPICKER:
					return JaldaLin.Localization.Current.hint_close_colorpicker;
				case Hint.HINT_TAPSYNC:
					return JaldaLin.Localization.Current.hint_tapsync;
				case Hint.HINT_BACKUP:
					return JaldaLin.Localization.Current.hint_backup;
				case Hint.HINT_USE_EDITOR:
					return JaldaLin.Localization.Current.hint_useditor;
				case Hint.HINT_TARGETS:
					return JaldaLin.Localization.Current.hint_targets;
				case Hint.HINT_CONNECT_BTB:
					return JaldaLin.Localization.Current.hint_connect_btb;
				case Hint.HINT_CONNECT_OPEN_LAUNCHER:
					return JaldaLin.Localization.Current.hint_connect_open_launcher;
				case Hint.HINT_MULTY_TARGET:
					return JaldaLin.Localization.Current.hint_multi_target;
				case Hint.HINT_DOUBLETAP_SLIDER:
					return JaldaLin.Localization.Current.hint_doubletap_slider;
				case Hint.HINT_LAYERS_DATA_INVALID:
					return "Layers data might be out of sync with lamps. Tap refresh button on toolbar to start broadcast.";
				case Hint.HINT_LAYERS_ONLY_TALKBACK:
					return "Layers function works only if talkback+ is ON";
				case Hint.HINT_LAYERS_DISALLOW_MIXED_3_1020_3_1040:
					return "Layers function works only with latest lamps firmware. Some of your lamps are not updated.";
				case Hint.HINT_ADD_BTBRIDGE:
					return JaldaLin.Localization.Current.todo_tap_add_bluetoothbridge;
				default:
					Debugger.Break();
					return "";
			}
		}

        /// <summary>
        /// Every call from SizeAllocatedMixin repositions the hint against its anchor.
        /// </summary>
        void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height) {
            UpdateHintPosition();
        }

        double ISizeAllocatedMixinClient.Height => Height;
	}
}
