using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LegacyUpdateHwRevSelectPage : SelmerelPage
    {
        private const string TAG = "LegacyUpdate/LegacyUpdateHwRevSelectPage";

        public LegacyUpdateHwRevSelectPage(IEnumerable<Product> products)
        {
            Logger.Info(TAG);
            Title = Localization.Current.sidebar_update_lights;

            var list = new StackLayout
            {
                Padding = SelmerelSizes.EditorPadding
            };

            foreach (var product in products.OrderBy(p => p.HwRev))
            {
                var view = new LightsFirmwareUpdateLegacyHwRevView(product.HwRev);
                view.Clicked += () => LegacyUpdateLoadPage.PushForProduct(product);
                list.Children.Add(view);
            }

            SetScrollContent(list);
        }
    }
}
