/*
 * Builds the light and target filter UI: rows of tappable filter tiles that scroll sideways,
 * read-only bars showing the current filter, and a modal popup for editing it.
 * LightFilterController fills the four rows of a LightFilterLayout. Each of its tap handlers
 * changes a LightFilter collection and then resets every tile's Selected flag from that
 * collection. The popup edits a copy of the DataService filter and copies it back only on OK. In
 * each row the tile with Value -1 means "no filter", and among targets the tile with Value 0 means
 * "no set".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
	/// <summary>
	/// Base layout class for filter bar.
	/// </summary>
	public class FilterBar
	{
		public FilterBarLayout Layout { get; }

		protected FilterBar()
		{
			Layout = new FilterBarLayout();
		}
	}

	public class FilterBarLayout : Grid
	{
		/// <summary>
		/// Public delegate field that may stay null. It is invoked on the main thread when the
		/// reset button is clicked.
		/// </summary>
		public Action ResetClicked;

		public FilterRow Row { get; }
		/// <summary>
		/// Tile size for the bar's single row. The popup rows use FilterRow.ItemSize instead.
		/// </summary>
		public readonly double ItemSize = SelmerelSizes.FilterBarSize;

		public FilterBarLayout()
		{
			RowSpacing = 0;
			ColumnSpacing = 0;
			VerticalOptions = LayoutOptions.Center;

			// One row of ItemSize height: the filter row fills the star column and the reset
			// button sits in the fixed 45-wide column.
			RowDefinitions.Add(new RowDefinition { Height = ItemSize });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = 45 });
			Row = new FilterRow();
			var button = new SelmerelImageButton("icon_no_filter.png", false);
			button.Clicked += new Action(ResetButtonClickedHandler);

			this.Children_Add(Row, 0, 0);
			this.Children_Add(button, 1, 0);
		}

		private void ResetButtonClickedHandler()
		{
			Device.BeginInvokeOnMainThread(delegate
			{
				ResetClicked?.Invoke();
			});
		}
	}

	/// <summary>
	/// Base layout class for light filter popup and shop filter page.
	/// </summary>
	public class FilterLayout : CustomScrollView
	{
		protected FilterLayout()
		{
			BackgroundColor = SelmerelColors.DefaultBackgroundColor;
		}
	}

	/// <summary>
	/// Row of filter items.
	/// </summary>
	public class FilterRow : CustomScrollView, ISizeAllocatedMixinClient
	{
		public static float ItemSize => (float)SelmerelSizes.FilterTileSize;
		public IEnumerable<IFilterItem> Items => _items;
		/// <summary>
		/// Holds the same items as the stack children, in the same order, as long as items are
		/// added only through AddItem.
		/// </summary>
		private readonly List<IFilterItem> _items;
		private readonly StackLayout _stack;
		private readonly SizeAllocatedMixin _sizer;

		public FilterRow()
		{
			_sizer = new SizeAllocatedMixin(this, 20);

			BackgroundColor = SelmerelColors.DefaultBackgroundColor;
			HeightRequest = ItemSize;
			Padding = new Thickness(10,0);
			HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
			_items = new List<IFilterItem>();
			_stack = new StackLayout()
			{
				Spacing = SelmerelSizes.Spacing,
				Orientation = StackOrientation.Horizontal
			};
			Orientation = ScrollOrientation.Horizontal;
			Content = _stack;

		}

		public void AddItem(IFilterItem item)
		{
			_items.Add(item);
			// Every item must also be a View, otherwise this cast throws.
			var view = (View)item;
			_stack.Children.Add(view);
		}

		/// <summary>
		/// We need to scroll to selected item if we don't have all items on screen.
		/// </summary>
		private async void ScrollToSelectedTile()
		{
			var first = _stack.Children.FirstOrDefault(x => (x as IFilterItem).Selected);
			if (first == null)
				return;

			var index = _stack.Children.IndexOf(first);
			// Scrolls only when the selected tile starts past Width - ItemSize, and then puts that
			// tile at the right edge. Example: ItemSize 50, spacing 10 and index 6 give position
			// 360. With Width 300 that is past 250, so the row scrolls to 360 - 300 + 50 = 110.
			var position = (ItemSize + SelmerelSizes.Spacing) * index;
			var x = position - Width + ItemSize;
			if (position > Width - ItemSize)
				await ScrollToAsync(x, 0, false);
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			_sizer.OnSizeAllocated();
		}

		#region ISizeAllocatedMixinClient implementation

		double ISizeAllocatedMixinClient.Height => Height;

		/// <summary>
		/// Reached through _sizer, which OnSizeAllocated notifies on each allocation, so the scroll
		/// check uses the current Width.
		/// </summary>
		void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
		{
			ScrollToSelectedTile();
		}

		#endregion
	}

	/// <summary>
	///  Stack layout to group filter rows.
	/// </summary>
	public class FilterStackLayout : StackLayout
	{
		public FilterStackLayout()
		{
			Spacing = 10;
			Margin = new Thickness(0, SelmerelSizes.StandardSpacing);
			Padding = new Thickness(0, 0, 0, SelmerelSizes.FilterTileSize / 2);
		}

		/// <summary>
		/// Both add methods return the layout so calls can be chained, as LightFilterLayout does.
		/// </summary>
		public FilterStackLayout AddHeader(string text)
		{
			Children.Add(StatusBox.FilterSectionHeader(text));
			return this;
		}

		public FilterStackLayout AddRow(FilterRow row)
		{
			Children.Add(row);
			return this;
		}
	}

	
	/// <summary>
	/// Displays a target-specific icon.
	/// </summary>
	public class FilterTargetItem : SkiaTargetIcon, IFilterItem
	{
		private readonly Action<IFilterItem> _clickedHandler;

		/// <summary>
		/// Gets target code.
		/// </summary>
		public int Value { get; }

		/// <summary>
		/// Gets or sets selection flag.
		/// </summary>
		public bool Selected
		{
			get => IsSelected;
			set => IsSelected = value;
		}

		public FilterTargetItem(ITarget target, int value, double size, Action<IFilterItem> clickedHandler = null, bool withTitle = true)
		{
			WidthRequest = HeightRequest = size;
			BorderSize = SelmerelSizes.EffectRendererBorder;
			WithTitle = withTitle;
			TitleText = target.Name; 
			IsFillFrame = true;
			IsIconStretched = true;
			BackgroundColor = SelmerelColors.Black;
			Value = value;
			_clickedHandler = clickedHandler;

			SetTarget(target);

			// Without a handler the tile gets no tap recognizer and only displays its target.
			if (clickedHandler != null)
			{
				var tap = new TapGestureRecognizer();
				tap.Tapped += Tapped;
				GestureRecognizers.Add(tap);
			}
		}

		private void Tapped(object sender, EventArgs e)
		{
			_clickedHandler?.Invoke(this);
		}
	}

	/// <summary>
	/// Class for custom image button used as a filter item.
	/// </summary>
	public class ImageFilterItem : SelmerelImageButton, IFilterItem
	{
		private readonly Action<IFilterItem> _clickedHandler;

		/// <summary>
		/// Gets filter code.
		/// </summary>
		public int Value { get; }

		/// <summary>
		/// Gets or sets selected flag.
		/// </summary>
		public bool Selected
		{
			get => IsSelected;
			set => IsSelected = value;
		}

		public ImageFilterItem(string image, int value, Action<IFilterItem> clickedHandler = null)
		{
			Value = value;
			Source = ResourceHelper.GetImageSource(image);
			BackgroundColor = UnselectedColor = SelmerelColors.Black;
			// A display-only item loses the button's effects and gets no click handler.
			if (clickedHandler ==  null)
			{
				Effects.Clear();
				return;
			}

			_clickedHandler = clickedHandler;
			Clicked += new Action(ImageFilterClickedHandler);
		}

		private void ImageFilterClickedHandler()
		{
			_clickedHandler?.Invoke(this);
		}
	}

	/// <summary>
	/// Light filter bar.
	/// </summary>
	public class LightFilterBar : FilterBar
	{
		public LightFilterBar()
		{
			// Shows the current filter values read-only, since none of the items get a click
			// handler. An exception stops the remaining items and goes to Tiamat.ShitHappens;
			// tiles added before it remain.
			var filter = DataService.Instance.LightFilter;

			try
			{
				foreach (var value in filter.Products)
				{
					var product = ProductRepository.GetProducts(value).FirstOrDefault();
					var target = TargetFactory.CreateForProduct(product.Key.ProdId, product.Name);
					var item = new FilterTargetItem(target, target.ProdId, Layout.ItemSize);
					Layout.Row.AddItem(item);
				}
				foreach (var targetFilterValue in filter.Targets)
				{
					// Target value 0 is the "no set" entry, which is shown with its own icon
					// instead of a target.
					if (targetFilterValue == 0)
					{
						var item = new ImageFilterItem("icon_sort_no_set.png", 0);
						Layout.Row.AddItem(item);
					}
					else
					{
						// Any other value is a set address, looked up among the DataService
						// targets.
						var target = DataService.Instance.FindTarget(t => t.SetAddress == targetFilterValue);
						IFilterItem item = new FilterTargetItem(target, target.SetAddress, Layout.ItemSize);
						Layout.Row.AddItem(item);
					}
				}
				foreach (var value in filter.Other)
				{
					var item = new ImageFilterItem(LightFilter.OtherTypes.GetImageName(value), value);
					Layout.Row.AddItem(item);
				}
			}
			catch (Exception e)
			{
				Tiamat.ShitHappens(e);
			}
		}
	}

	public class LightFilterController
	{
		private readonly LightFilter _filter;
		public LightFilter Filter => _filter;
		public LightFilterLayout Layout { get; }

		private FilterRow Sort => Layout.Sort;
		private FilterRow Products => Layout.Products;
		private FilterRow Targets => Layout.Targets;
		private FilterRow Other => Layout.Other;

		public LightFilterController(LightFilter filter)
		{
			_filter = filter;

			Layout = new LightFilterLayout();

			// Sort filter items
			IFilterItem item;

			// Sort codes 1 to 12 each get their own icon. The tile whose code equals Filter.Sort
			// is the one shown selected.
			foreach (var i in new int[]
			{1,2,3,4,5,6,7,8,9,10,11,12})
			{
				item = new ImageFilterItem(LightFilter.SortTypes.GetImageName(i), i, SortHandler);
				Sort.AddItem(item);
			}

			// No filter products item
			item = new ImageFilterItem("icon_no_filter.png", -1, ProductHandler);
			Products.AddItem(item);

			// Light products are listed by FilterOrder, and each tile is keyed by its product id.
			foreach (var target in ProductRepositoryHelper.GetLights(true).OrderBy(l => l.FilterOrder).Select(p => TargetFactory.CreateForProduct(p.Key.ProdId, p.Name)))
			{
				item = new FilterTargetItem(target, target.ProdId, FilterRow.ItemSize, ProductHandler);
				Products.AddItem(item);
			}

			var setTargets = DataService.Instance.GetTargets().Where(t => t.Type == TargetTypes.Set);
			// When there are no set targets, the row is hidden and gets no tiles.
			if (!setTargets.Any())
			{
				Targets.IsVisible = false;
			}
			else
			{
				// No filter targets item
				item = new ImageFilterItem("icon_no_filter.png", -1, TargetHandler);
				Targets.AddItem(item);

				// No set targets
				item = new ImageFilterItem("icon_sort_no_set.png", 0, TargetHandler);
				Targets.AddItem(item);

				foreach (var target in setTargets)
				{
					var setItem = new FilterTargetItem(target, target.SetAddress, FilterRow.ItemSize, TargetHandler);
					Targets.AddItem(setItem);
				}
			}

			// Other filter items
			item = new ImageFilterItem("icon_no_filter.png", -1, OtherHandler);
			Other.AddItem(item);
			foreach (var i in new [] { 1, 2, 3, 4 })
			{
				item = new ImageFilterItem(LightFilter.OtherTypes.GetImageName(i), i, OtherHandler);
				Other.AddItem(item);
			}

			// These calls make the tiles reflect the filter passed in before any tap happens.
			UpdateSort();
			UpdateProducts();
			UpdateTargets();
			UpdateOther();
		}

		private void SortHandler(IFilterItem item)
		{
			// Tapping the current sort does nothing, so a sort can be changed but never cleared.
			if (_filter.Sort == item.Value)
				return;
			_filter.Sort = item.Value;
			UpdateSort();
		}

		private void UpdateSort()
		{
			foreach (var item in Sort.Items)
				item.Selected = item.Value == _filter.Sort;
		}

		/// <summary>
		/// Toggles the tapped product in or out of the filter. The -1 tile clears the selection
		/// instead.
		/// </summary>
		private void ProductHandler(IFilterItem item)
		{
			if (item.Value == -1)
			{
				_filter.Products.Clear();
			}
			else
			{
				if (_filter.Products.Contains(item.Value))
					_filter.Products.Remove(item.Value);
				else
					_filter.Products.Add(item.Value);
			}

			UpdateProducts();
		}

		private void UpdateProducts()
		{
			foreach (var item in Products.Items)
			{
				if (item.Value == -1)
				{
					item.Selected = !_filter.Products.Any();
				}
				else
				{
					item.Selected = _filter.Products.Contains(item.Value);
				}
			}
		}

		/// <summary>
		/// Works like the product toggle, except that 0 ("no set") excludes real set addresses.
		/// Example: {0} followed by a tap on 5 gives {5}; {5, 7} followed by a tap on 0 gives {0}.
		/// Tapping a value already in the filter removes it.
		/// </summary>
		private void TargetHandler(IFilterItem item)
		{
			if (item.Value == -1)
			{
				_filter.Targets.Clear();
			}
			else
			{
				if (_filter.Targets.Contains(item.Value))
				{
					_filter.Targets.Remove(item.Value);
				}
				else
				{
					if (item.Value == 0)
					{
						// When adding zero deselect all target filters (set and type)
						_filter.Targets.Clear();
					}
					else
					{
						// Otherwise just remove zero if present
						_filter.Targets.Remove(0);
					}
					_filter.Targets.Add(item.Value);
				}
			}
			UpdateTargets();
		}

		/// <summary>
		/// Each Update method resets every Selected flag in its row from the filter, so a handler
		/// only has to change the collection.
		/// </summary>
		private void UpdateTargets()
		{
			foreach (var item in Targets.Items)
			{
				if (item.Value == -1)
				{
					item.Selected = !_filter.Targets.Any();
				}
				else
				{
					item.Selected = _filter.Targets.Contains(item.Value);
				}
			}
		}

		private void OtherHandler(IFilterItem item)
		{
			if (item.Value == -1)
			{
				_filter.Other.Clear();
			}
			else
			{
				if (_filter.Other.Contains(item.Value))
					_filter.Other.Remove(item.Value);
				else
					_filter.Other.Add(item.Value);
			}
			UpdateOther();
		}

		private void UpdateOther()
		{
			foreach (var item in Other.Items)
			{
				if (item.Value == -1)
				{
					item.Selected = !_filter.Other.Any();
				}
				else
				{
					item.Selected = _filter.Other.Contains(item.Value);
				}
			}
		}
	}

	/// <summary>
	/// Light filter popup layout.
	/// </summary>
	public class LightFilterLayout : FilterLayout
	{
		public FilterRow Sort { get; }
		public FilterRow Products { get; }
		public FilterRow Targets { get; }
		public FilterRow Other { get; }

		public LightFilterLayout()
		{
			Sort = new FilterRow();
			Products = new FilterRow();
			Targets = new FilterRow();
			Other = new FilterRow();

			var filterLayout = new FilterStackLayout();

			filterLayout
				.AddHeader(Localization.Current.lights_sort_header)
				.AddRow(Sort)
				.AddHeader(Localization.Current.lights_filter_header)
				.AddRow(Products)
				.AddRow(Targets)
				.AddRow(Other);
			Content = filterLayout;
		}
	}

	/// <summary>
	/// Reusable lights filter popup.
	/// </summary>
	public class LightsFilterPopup : SelmerelPopup
	{
		/// <summary>
		/// The shared filter from DataService. It changes only when OK copies the edited filter
		/// into it.
		/// </summary>
		private readonly LightFilter _filter;
		private readonly LightFilterController _controller;

		public LightsFilterPopup()
		{
			_filter = DataService.Instance.LightFilter;
			// Set before Show builds the container, so backdrop taps are ignored and only the
			// Cancel and OK buttons close the popup.
			IsModal = true;
			Margin = new Thickness(0);
			_content.Padding = 0;

			// The controller edits this copy, so closing with Cancel leaves the shared filter
			// unchanged.
			var backup = new LightFilter();
			_filter.CloneTo(backup);

			_controller = new LightFilterController(backup);

			AddCancelButton(CancelClickedHandler);
			AddOKButton(OkClickedHandler);
			Content = _controller.Layout;
		}

		/// <summary>
		/// Copies the edited filter back into the shared one, then closes with OK.
		/// </summary>
		private void OkClickedHandler(object sender, EventArgs e)
		{
			_controller.Filter.CloneTo(_filter);
			PopupResult = PopupResult.OK;
			Close();
		}

		/// <summary>
		/// Closes without touching PopupResult or the shared filter.
		/// </summary>
		private void CancelClickedHandler(object sender, EventArgs e)
		{
			Close();
		}
	}

	/// <summary>
	/// Target filter bar.
	/// </summary>
	public class TargetFilterBar : FilterBar
	{
		public TargetFilterBar(TargetFilter filter)
		{
			try
			{
				// For each set size in filter.Types, a blank Set-type target is made only to draw
				// the icon. Titles are off, and the tile Value is whatever ProdId the factory
				// assigns.
				foreach(var type in filter.Types)
				{
					ITarget target = TargetFactory.Create();
					target.Type = TargetTypes.Set;
					target.SetSize = type;

					var item = new FilterTargetItem(target, target.ProdId, Layout.ItemSize, withTitle: false);
					Layout.Row.AddItem(item);
				}

				// Products are shown the same way as in LightFilterBar, and exceptions are handled
				// the same way too.
				foreach (var value in filter.Products)
				{
					var product = ProductRepository.GetProducts(value).FirstOrDefault();
					var target = TargetFactory.CreateForProduct(product.Key.ProdId, product.Name);
					var item = new FilterTargetItem(target, target.ProdId, Layout.ItemSize);
					Layout.Row.AddItem(item);
				}
			}
			catch (Exception e)
			{
				Tiamat.ShitHappens(e);
			}
		}
	}
}
