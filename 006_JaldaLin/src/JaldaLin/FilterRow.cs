/*
 * Horizontal scroll strip of filter tiles, kept in a stack layout alongside a list that holds the
 * same tiles as IFilterItem. When the size mixin reports a new size, the row scrolls so that the
 * first selected tile is in view.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin {
	public class FilterRow : CustomScrollView, ISizeAllocatedMixinClient {
		public static float ItemSize => (float)App.Sizes.FilterTileSize;

		private readonly List<IFilterItem> _items;
		private readonly StackLayout _stack;
		private readonly SizeAllocatedMixin _sizer;

		public IEnumerable<IFilterItem> Items => _items;

		public FilterRow() {
			_sizer = new SizeAllocatedMixin(this, 20);
			BackgroundColor = Color.Black;
			HeightRequest = ItemSize;
			IsHorizontalScrollBarVisible = false;
			Bounces = false;
			_items = new List<IFilterItem>();
			_stack = new StackLayout {
				Spacing = App.Sizes.Spacing,
				Orientation = StackOrientation.Horizontal
			};
			Orientation = ScrollOrientation.Horizontal;
			Content = _stack;
		}

		public void AddItem(IFilterItem item) {
			_items.Add(item);
			var view = (View)item;
			_stack.Children.Add(view);
		}



		private async void ScrollToSelectedTile() {
			// Every stack child is cast to IFilterItem, so children must be added only through
			// AddItem.
			var selected = _stack.Children.FirstOrDefault(x => ((IFilterItem)x).Selected == true);
			if(selected == null) {
				return;
			}
			var index = _stack.Children.IndexOf(selected);

			// Example: ItemSize 60, Spacing 10 and index 5 give position 350. With Width 300, 350
			// exceeds 240, so the row scrolls to 350 - 300 + 60 = 110, which puts the tile's right
			// edge at the viewport's right edge. A tile that is already visible causes no scroll.
			var position = (ItemSize + App.Sizes.Spacing) * index;
			var value = position - Width + ItemSize;

			if(position > Width - ItemSize) {
				await ScrollTo(value, 0, 0);
			}
		}

		protected override void OnSizeAllocated(double width, double height) {
			base.OnSizeAllocated(width, height);
			_sizer.OnSizeAllocated();
		}

		void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height) {
			ScrollToSelectedTile();
		}

		double ISizeAllocatedMixinClient.Height => Height;
	}
}
