/*
 * Lists, as tiles, the products that can take a legacy non-talkback lights update, and starts the
 * update flow for a tapped one. When the tapped product id has more than one non-T4Plus variant,
 * the user first picks a hardware revision. Otherwise, version selection opens directly.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightsFirmwareUpdateLegacyMainPage : SelmerelPage
    {
        public LightsFirmwareUpdateLegacyMainPage() : base(true)
        {
            Title = Localization.Current.sidebar_update_lights;

            var note = new SelmerelLabel
            {
                TextColor = SelmerelColors.TextColor,
                FontSize = SelmerelSizes.Small,
                Text = Localization.Current.lights_update_legacy_description
            };

            var targets = GetProductTargets();
            var grid = new TargetGrid();

            grid.LoadData(targets);
            grid.TileClicked += ProductClickedHandler;

            SetScrollContent(new StackLayout
            {
                Padding = SelmerelSizes.EditorPadding,
                Children = { note, grid }
            });
        }

        private IEnumerable<ITarget> GetProductTargets()
        {
            // ProductComparer drops duplicates. Ordering by a bool puts non-Lights products first,
            // since false sorts before true.
            var products = ProductRepository
                .GetProductsForLegacyNonTalkbackUpdate()
                .Distinct(new ProductComparer())
                .OrderBy(product => product.Type == ProductType.Lights);
            var targets = new List<ITarget>();

            foreach (var product in products)
            {
                var target = TargetFactory.Create(TargetTypes.Product, product.Id);
                target.Name = product.Name;
                targets.Add(target);
            }

            return targets;
        }

        private void ProductClickedHandler(ITarget target)
        {
            // T4Plus variants are excluded, so only the remaining variants decide whether a
            // revision page is needed.
            var products = ProductRepository.GetProducts(target.ProdId).Where(p => p.Platform != ProductPlatform.T4Plus);
            if (products.Count() <= 1)
            {
                LightsFirmwareUpdateLegacyLoadPage.PushForProduct(products.First());
            }
            else
            {
                SelmerelNavigation.PushAsync(new LightsFirmwareUpdateLegacyHwRevSelectPage(products));
            }
        }
    }
}
