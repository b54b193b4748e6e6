/*
 * Fills the four rows of a LightFilterLayout with tiles and keeps tile selection in step with the
 * LightFilter it was given. Each tile's click handler edits the filter, then the matching Update
 * method reselects every tile in that row from the filter's state. Sort is single-choice, while
 * the three filter rows toggle membership. In each filter row, the tile with Value -1 clears the
 * list and shows as selected when the list is empty. The constructor ends by running all four
 * updates, so the rows open showing the filter's current state.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xamarin.Forms;

namespace JaldaLin {
	public class LightFilterController {
		private readonly LightFilter _filter;

		public LightFilter Filter => _filter;

		public LightFilterLayout Layout { get; }

		private FilterRow Sort => Layout.Sort;

		private FilterRow Products => Layout.Products;
		private FilterRow Targets => Layout.Targets;
		private FilterRow Other => Layout.Other;

		public LightFilterController(LightFilter filter) {
			_filter = filter;
			Layout = new LightFilterLayout();

            IFilterItem item;
            foreach (var sortType in new[] {
                LightFilter.SortTypes.ProductType,
                LightFilter.SortTypes.DBM,
                LightFilter.SortTypes.CRMX,
                LightFilter.SortTypes.DMX,
                LightFilter.SortTypes.Battery,
                LightFilter.SortTypes.Alphabet,
                LightFilter.SortTypes.Alarm,
                LightFilter.SortTypes.InputSelect,
                LightFilter.SortTypes.Sets,
                LightFilter.SortTypes.Runtime,
                LightFilter.SortTypes.LedTemperature
            }) {
                item = new ImageFilterItem(
                    LightFilter.SortTypes.GetImageName(sortType),
                    sortType,
                    SortHandler);
                Sort.AddItem(item);
            }

            item = new ImageFilterItem("icon_no_filter.png", -1, ProductHandler);
            Products.AddItem(item);

            // Product tiles come from the lights repository, with the product id as the tile
            // Value.
            var lights = ProductRepository.GetLights(true);

            var targets = TargetFactory.Create(lights);

            foreach (var target in targets) {
                item = new FilterTargetItem(target, target.ProdId, FilterRow.ItemSize, ProductHandler);
                Products.AddItem(item);
            }

            var targetsList = DataService.Instance.GetTargets().Where(
				t => t.Type == TargetTypes.SingleSet);

			// With no single sets, the Targets row is hidden and holds no tiles.
			if (!targetsList.Any()) {
				Targets.IsVisible = false;
			} else {
                item = new ImageFilterItem("icon_no_filter.png", -1, TargetHandler);
                Targets.AddItem(item);

                // Value 0 is the no-set tile, matching FilterLight's rule for target 0.
                item = new ImageFilterItem("icon_sort_no_set.png", 0, TargetHandler);
                Targets.AddItem(item);

                foreach (var target in targetsList) {
                    item = new FilterTargetItem(target, target.SetAddress, FilterRow.ItemSize, TargetHandler);
                    Targets.AddItem(item);
                }
			}

            item = new ImageFilterItem("icon_no_filter.png", -1, OtherHandler);
            Other.AddItem(item);

            foreach (var otherType in new[] {
                LightFilter.OtherTypes.InputDetecting,
                LightFilter.OtherTypes.APPControled,
                LightFilter.OtherTypes.CRMXControled,
                LightFilter.OtherTypes.ActiveAlarm
            }) {
                item = new ImageFilterItem(
                    LightFilter.OtherTypes.GetImageName(otherType),
                    otherType,
                    OtherHandler);
                Other.AddItem(item);
            }

            UpdateSort();
			UpdateProducts();
			UpdateTargets();
			UpdateOther();
		}

		/// <summary>
		/// Picking the current sort again is ignored, so a sort cannot be toggled off.
		/// </summary>
		private void SortHandler(IFilterItem item) {
			if (_filter.Sort == item.Value) {
				return;
			}

			_filter.Sort = item.Value;

			UpdateSort();
		}

		private void UpdateSort() {
			foreach (var item in Sort.Items) {
				item.Selected = item.Value == _filter.Sort;
			}
		}


		/// <summary>
		/// Example: with Products {4}, tapping tile 4 removes it and leaves the list empty, which
		/// selects the -1 tile; tapping -1 clears the whole list.
		/// </summary>
		private void ProductHandler(IFilterItem item) {
			if (item.Value == -1) {
				_filter.Products.Clear();
			} else if (_filter.Products.Contains(item.Value)) {
				_filter.Products.Remove(item.Value);
			} else {
				_filter.Products.Add(item.Value);
			}

			UpdateProducts();
		}

		/// <summary>
		/// Every tile other than -1 is selected when its Value is in the list; UpdateTargets and
		/// UpdateOther follow the same pattern.
		/// </summary>
		private void UpdateProducts() {
			foreach (var item in Products.Items) {
				if (item.Value == -1) {
					item.Selected = !_filter.Products.Any();
				} else {
					item.Selected = _filter.Products.Contains(item.Value);
				}
			}
		}


		private void TargetHandler(IFilterItem item) {
			if (item.Value == -1) {
				_filter.Targets.Clear();
			} else if (_filter.Targets.Contains(item.Value)) {
				_filter.Targets.Remove(item.Value);
			} else {
				// Keeps 0 exclusive: choosing 0 drops every set, and choosing a set drops 0. E.g.
				// from Targets {0}, tapping set 12 gives {12}, and tapping 0 again gives {0}.
				if (item.Value == 0) {
					_filter.Targets.Clear();
				} else {
					_filter.Targets.Remove(0);
				}
				_filter.Targets.Add(item.Value);
			}

			UpdateTargets();
		}

		private void UpdateTargets() {
			foreach (var item in Targets.Items) {
				if (item.Value == -1) {
					item.Selected = !_filter.Targets.Any();
				} else {
					item.Selected = _filter.Targets.Contains(item.Value);
				}
			}
		}


		private void OtherHandler(IFilterItem item) {
			if (item.Value == -1) {
				_filter.Other.Clear();
			} else if (_filter.Other.Contains(item.Value)) {
				_filter.Other.Remove(item.Value);
			} else {
				_filter.Other.Add(item.Value);
			}

			UpdateOther();
		}

		private void UpdateOther() {
			foreach (var item in Other.Items) {
				if (item.Value == -1) {
					item.Selected = !_filter.Other.Any();
				} else {
					item.Selected = _filter.Other.Contains(item.Value);
				}
			}
		}

	}
}
