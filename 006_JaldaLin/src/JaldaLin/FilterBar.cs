/*
 * Builds a filter strip: a one-row grid whose wide column holds a horizontally scrolling FilterRow
 * and whose fixed 45-unit column holds a reset button. A reset click is posted to the main thread
 * before ResetClicked runs. FilterBar only owns the layout, and subclasses fill its Row with
 * tiles.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin {
	public class FilterBar {
		public FilterBarLayout Layout { get; }

		/// <summary>
		/// Protected, so only subclasses create a bar; they add tiles to Layout.Row after this
		/// runs.
		/// </summary>
		protected FilterBar() {
			Layout = new FilterBarLayout();
		}
	}

	public class FilterBarLayout : Grid {
		public readonly double ItemSize = App.Sizes.FilterBarSize;

		public FilterRow Row { get; }

		public Action ResetClicked;

		public FilterBarLayout() {
			RowSpacing = 0;
			ColumnSpacing = 0;
			VerticalOptions = LayoutOptions.Center;

			RowDefinitions.Add(new RowDefinition {
				Height = ItemSize
			});

			ColumnDefinitions.Add(new ColumnDefinition {
				Width = GridLength.Star
			});

			ColumnDefinitions.Add(new ColumnDefinition {
				Width = 45
			});

			Row = new FilterRow();

			var reset = new SelmerelImageButton("icon_no_filter.png");
			reset.Clicked += ResetButtonClickedHandler;

			Children.Add(Row);

			Children.Add(reset, 1, 0);
		}

		private void ResetButtonClickedHandler() {
			Device.BeginInvokeOnMainThread(() => {
				ResetClicked?.Invoke();
			});
		}
	}

	public class FilterLayout : CustomScrollView {
		protected FilterLayout() {
			BackgroundColor = App.Colors.DefaultBackgroundColor;
		}
	}
}
