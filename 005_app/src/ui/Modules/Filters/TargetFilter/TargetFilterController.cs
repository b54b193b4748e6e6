/*
 * Builds rows of toggleable image items for sort order, target type and, optionally, product. It
 * keeps their Selected state matched to a TargetFilter that it edits in place. Each handler
 * changes the filter and then reruns the matching Update method. Sort is single-choice, while
 * types and products are sets where the value -1 means no filter and is selected only when the set
 * is empty.
 */
using System.Linq;

namespace JaldaLin
{
    public class TargetFilterController
    {
        readonly TargetFilter _filter;
        public TargetFilter Filter => _filter;
        public TargetFilterLayout Layout { get; }
        public FilterRow Sort => Layout.Sort;
        public FilterRow Types => Layout.Types;
        public FilterRow Products => Layout.Products;

        public TargetFilterController(TargetFilter filter)
        {
            _filter = filter;
            Layout = new TargetFilterLayout();

            // sort
            int[] sortTypes = new int[] { 10, 6, 9 };

            // Each value here needs a case in GetSortImageName, which throws for anything else.
            foreach (int sortType in sortTypes)
            {
                var item = new ImageFilterItem(GetSortImageName(sortType), sortType, SortHandler);
                Sort.AddItem(item);
            }

            // type
            IFilterItem itemType = new ImageFilterItem("icon_no_filter.png", -1, TypesHandler);
            // The -1 item clears the type set when tapped.
            Types.AddItem(itemType);

            // Each value needs a case in GetTargetTypeImageName, which throws otherwise.
            int[] targetTypes = new int[] { 1, 5, 0 };

            foreach (int targetType in targetTypes)
            {
                var item = new ImageFilterItem(GetTargetTypeImageName(targetType), targetType, TypesHandler);
                Types.AddItem(item);
            }


            // products
            if (DataService.Instance.GetTargets().Any(x => x.ProdId != 0 && x.LightUuid == 0L))
            {
                // The product row is added only when some target has a nonzero ProdId and a
                // LightUuid of 0. Otherwise the Products row exists but is not in the layout and
                // stays empty.
                var row = Layout.Products;
                Layout.AddRow(row);

                IFilterItem productItem = new ImageFilterItem("icon_no_filter.png", -1, ProductsHandler);
                row.AddItem(productItem);

                // Union merges both product lists and drops items that compare equal, so each
                // product gets one item.
                var products = ProductRepositoryHelper.GetLights(true).Union(ProductRepositoryHelper.GetLights(false));
                var targets = products.Select(p => TargetFactory.CreateForProduct(p.Key.ProdId, p.Name));
                foreach (var target in targets)
                {
                    IFilterItem item = new FilterTargetItem(target, target.ProdId, FilterRow.ItemSize, ProductsHandler, true);
                    row.AddItem(item);
                }
            }

            // Sets the initial selection from the filter as passed in.
            UpdateSort();
            UpdateTypes();
            UpdateProducts();
        }

        void UpdateProducts()
        {
            foreach (var item in Products.Items)
            {
                // With Products = {3}, item 3 is selected and -1 is not; an empty set selects only
                // -1.
                if (item.Value == -1)
                    item.Selected = !_filter.Products.Any();
                else
                    item.Selected = _filter.Products.Contains(item.Value);
            }
        }

        void ProductsHandler(IFilterItem item)
        {
            // Tapping a selected value removes it and tapping an unselected one adds it. Removing
            // the last value makes -1 selected again on the update.
            if (item.Value == -1)
                _filter.Products.Clear();
            else if (_filter.Products.Contains(item.Value))
                _filter.Products.Remove(item.Value);
            else
                _filter.Products.Add(item.Value);

            UpdateProducts();
        }

        void SortHandler(IFilterItem item)
        {
            // Tapping the current sort again does nothing, so sort can never be deselected.
            if (_filter.Sort == item.Value)
                return;

            _filter.Sort = item.Value;
            UpdateSort();
        }

        void UpdateSort()
        {
            foreach (var item in Sort.Items)
                item.Selected = item.Value == _filter.Sort;
        }

        void TypesHandler(IFilterItem item)
        {
            if (item.Value == -1)
                _filter.Types.Clear();
            else if (_filter.Types.Contains(item.Value))
                _filter.Types.Remove(item.Value);
            else
                _filter.Types.Add(item.Value);

            UpdateTypes();
        }

        void UpdateTypes()
        {
            foreach (var item in Types.Items)
            {
                if (item.Value == -1)
                    item.Selected = !_filter.Types.Any();
                else
                    item.Selected = _filter.Types.Contains(item.Value);
            }
        }

        /// <summary>
        /// Throws for any value that is not one of the three sort types above.
        /// </summary>
        static string GetSortImageName(int sort)
        {
            switch (sort)
            {
                case 6: return "icon_sort_alphabet.png";
                case 9: return "icon_sort_set_type.png";
                case 10: return "icon_sort_position.png";
                default: throw new System.Exception();
            }
        }

        static string GetTargetTypeImageName(int value)
        {
            switch (value)
            {
                case 1: return "target_set_size_1.png";
                case 5: return "target_set_size_5.png";
                case 0: return "target_set_size_0.png"; 
                default: throw new System.Exception();
            }
        }
    }
}
