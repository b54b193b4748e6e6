/*
 * Read-only summary bar of the shared light filter, with one tile per product, target and other
 * code currently set, in that order, all built without click handlers. A product becomes a target
 * icon from the first matching product, and target 0 gets the no-set image. On any failure the
 * error is reported, the tiles added so far stay and the rest are skipped.
 */
using System;
using System.Linq;

namespace JaldaLin {
	public class LightFilterBar : FilterBar {
        public LightFilterBar() {
            var filter = DataService.Instance.LightFilter;

            try {
                IFilterItem item;
                foreach (var productFilterValue in filter.Products) {
                    var target = TargetFactory.Create(ProductRepository.GetProducts(productFilterValue).FirstOrDefault());
                    item = new FilterTargetItem(target, target.ProdId, Layout.ItemSize);
                    Layout.Row.AddItem(item);
                }

                foreach (var targetFilterValue in filter.Targets) {
                    if (targetFilterValue == 0) {
                        item = new ImageFilterItem("icon_sort_no_set.png", 0);
                        Layout.Row.AddItem(item);
                    } else {
                        // The tile Value is the set address, which matches what the controller
                        // stores in Targets.
                        var target = DataService.Instance.FindTarget(t => t.SetAddress == targetFilterValue);
                        item = new FilterTargetItem(target, target.SetAddress, Layout.ItemSize);
                        Layout.Row.AddItem(item);
                    }
                }

                foreach (var otherFilterValue in filter.Other) {
                    var image = LightFilter.OtherTypes.GetImageName(otherFilterValue);
                    item = new ImageFilterItem(image, otherFilterValue);
                    Layout.Row.AddItem(item);
                }
            } catch (Exception e) {
                Tiamat.ShitHappens(e);

            }
        }
    }
}
