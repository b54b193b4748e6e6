/*
 * Builds the sort, type and model rows of a filter layout and keeps the given TargetFilter in step
 * with the Selected flags of the items. Every item carries a value and a handler. Each handler
 * changes the filter and then calls the matching Update method, which sets the Selected flag of
 * every item in its row from the filter. Sort takes a single choice; the type and model rows
 * toggle list membership, and a "none" item clears the list.
 */
using System.Linq;

namespace JaldaLin
{
	public class TargetFilterController
	{
		/// <summary>
		/// Marks the "none" item; it differs from the type constants 0, 1 and 5 and from the sort
		/// values.
		/// </summary>
		private const int NoFilterValue = -1;

		private readonly TargetFilter _filter;

		public TargetFilter Filter
		{
			get { return _filter; }
		}

		public TargetFilterLayout Layout { get; }

		public FilterRow Sort
		{
			get { return Layout.Sort; }
		}

		public FilterRow Types
		{
			get { return Layout.Types; }
		}

		public FilterRow Models
		{
			get { return Layout.Models; }
		}

		public TargetFilterController(TargetFilter filter)
		{
			_filter = filter;
			Layout = new TargetFilterLayout();

			// Only three sort choices are offered; if the filter holds ModelType, UpdateSort
			// selects no item.
			foreach (var value in new[] { TargetFilter.SortTypes.Positions, TargetFilter.SortTypes.Alphabet, TargetFilter.SortTypes.Sets })
			{
				IFilterItem item = new ImageFilterItem(TargetFilter.SortTypes.GetImageName(value), value, SortHandler);
				Sort.AddItem(item);
			}

			IFilterItem noneItem = new ImageFilterItem("icon_no_filter.png", NoFilterValue, TypesHandler);
			Types.AddItem(noneItem);
			foreach (var value in new[] { TargetFilter.FilterTargetTypes.SyncSet, TargetFilter.FilterTargetTypes.FlowSet, TargetFilter.FilterTargetTypes.IndividualLights })
			{
				IFilterItem item = new ImageFilterItem(TargetFilter.FilterTargetTypes.GetImageName(value), value, TypesHandler);
				Types.AddItem(item);
			}

			// The model row is always created by the layout but shown only when some target has a
			// product id and no light uuid; otherwise UpdateModels walks an empty row.
			if (DataService.Instance.GetTargets().Any(x => x.ProdId != 0 && x.LightUuid == 0))
			{
				Layout.AddRow(Layout.Models);

				IFilterItem noneProdItem = new ImageFilterItem("icon_no_filter.png", NoFilterValue, ModelsHandler);
				Models.AddItem(noneProdItem);

				var lights = ProductRepository.GetLights(true);
				var switches = ProductRepository.GetLights(false);
				// Union merges lights and switches and drops duplicates.
				var prods = TargetFactory.Create(lights.Union(switches));
				foreach (var prod in prods)
				{
					IFilterItem item = new FilterTargetItem(prod, prod.ProdId, FilterRow.ItemSize, ModelsHandler, true);
					Models.AddItem(item);
				}
			}

			// These calls make the initial selection mirror the incoming filter.
			UpdateSort();
			UpdateTypes();
			UpdateModels();
		}

		private void UpdateModels()
		{
			foreach (var item in Models.Items)
			{
				// "None" is selected exactly when the product list is empty; with Products holding
				// 12, "none" is off and the item with value 12 is on.
				if (item.Value == NoFilterValue)
					item.Selected = !_filter.Products.Any();
				else
					item.Selected = _filter.Products.Contains(item.Value);
			}
		}

		private void ModelsHandler(IFilterItem item)
		{
			if (item.Value == NoFilterValue)
			{
				_filter.Products.Clear();
			}
			else
			{
				// Clicking a selected model removes it; removing the last one turns "none" back on
				// at the next update.
				if (_filter.Products.Contains(item.Value))
					_filter.Products.Remove(item.Value);
				else
					_filter.Products.Add(item.Value);
			}

			UpdateModels();
		}

		private void SortHandler(IFilterItem item)
		{
			// Clicking the current sort changes nothing.
			if (_filter.Sort == item.Value)
				return;

			_filter.Sort = item.Value;
			UpdateSort();
		}

		private void UpdateSort()
		{
			foreach (var item in Sort.Items)
			{
				item.Selected = item.Value == _filter.Sort;
			}
		}

		private void TypesHandler(IFilterItem item)
		{
			if (item.Value == NoFilterValue)
			{
				// Choosing "none" empties the type list, and the update then deselects every type
				// item.
				_filter.Types.Clear();
			}
			else
			{
				if (_filter.Types.Contains(item.Value))
					_filter.Types.Remove(item.Value);
				else
					_filter.Types.Add(item.Value);
			}

			UpdateTypes();
		}

		private void UpdateTypes()
		{
			foreach (var item in Types.Items)
			{
				if (item.Value == NoFilterValue)
					item.Selected = !_filter.Types.Any();
				else
					item.Selected = _filter.Types.Contains(item.Value);
			}
		}
	}

}
