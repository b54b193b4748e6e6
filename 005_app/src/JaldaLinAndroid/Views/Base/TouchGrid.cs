/*
 * Provides two small grid building blocks. TouchGrid routes taps anywhere on the grid to an
 * overridable OnClicked, and GridSwitchWithLabel pairs a text label with a switch on one row.
 */
using Xamarin.Forms;
using Xamarin.Essentials;

namespace JaldaLin {
	public abstract class TouchGrid : Grid {

		protected TouchGrid() {
			ColumnSpacing = SelmerelSizes.Spacing;
			new SelmerelTouch().WithDefaultTouchActionHandling().AddClickedHandler(OnClicked).Attach(this);
		}

		protected void Init(View left, View right) {
			// The right-hand view ignores input, so touches on it fall through to the grid and its
			// touch handling.
			right.InputTransparent = true;
			this.Children_Add(left,0,0);
			this.Children_Add(right,1,0);

		}

		protected virtual void OnClicked() {
		}
	}

	public class GridSwitchWithLabel: Grid {
		public SelmerelLabel Label { get; }

		public SelmerelSwitch Switch { get; }

		public GridSwitchWithLabel(string text, bool toggled = false) {
			HeightRequest = SelmerelSizes.StandardHeight;

			// The outer columns, each Spacing wide, pad the label, which takes the remaining
			// width, and the switch, which takes its natural width.
			this.ColumnDefinitions.Add(new ColumnDefinition { Width = SelmerelSizes.Spacing });
			this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			this.ColumnDefinitions.Add(new ColumnDefinition { Width = SelmerelSizes.Spacing });

			Label = new SelmerelLabel {
                Text = text,
                VerticalTextAlignment = TextAlignment.Center
            };
            Switch = new SelmerelSwitch {
                IsToggled = toggled
            };

            this.Children_Add(Label, 1, 0);
			this.Children_Add(Switch, 2, 0);
		}
	}
}
