/*
 * Shows one tappable row per product for the legacy light firmware update and opens the legacy
 * load page for the product the user picks. Rows are sorted by hardware revision, and each row's
 * click handler is bound to its own product.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightsFirmwareUpdateLegacyHwRevSelectPage : SelmerelPage
    {
        public LightsFirmwareUpdateLegacyHwRevSelectPage(IEnumerable<Product> products)
            : base(true)
        {
            Title = Localization.Current.sidebar_update_lights;

            var list = new StackLayout
            {
                Padding = SelmerelSizes.EditorPadding
            };

            // OrderBy is deferred and its sort is stable, so products with equal revisions keep
            // their incoming order.
            products = products.OrderBy(model => model.HwRev);
            foreach (var product in products)
            {
                var view = new LightsFirmwareUpdateLegacyHwRevView(product.HwRev);
                // The foreach variable is a fresh variable on each pass, so each lambda pushes its
                // own row's product.
                view.Clicked += ()=>ClickedHandler(product);
                list.Children.Add(view);
            }

            SetScrollContent(list);
        }

        private void ClickedHandler(Product product)
        {
            LightsFirmwareUpdateLegacyLoadPage.PushForProduct(product);
        }
    }
}
