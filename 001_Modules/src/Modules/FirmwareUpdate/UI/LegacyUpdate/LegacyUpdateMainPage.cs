/*
 * Shows a tile grid of the products that support the legacy non-talkback update and starts the
 * update flow for the tapped one. Tiles are built once in the constructor, de-duplicated with
 * ProductComparer and ordered by product type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LegacyUpdateMainPage : SelmerelPage
    {
        public LegacyUpdateMainPage()
        {
            Title = Localization.Current.sidebar_update_lights;

            var updateDescriptionLabel = new SelmerelLabel()
            {
                Text = Localization.Current.lights_update_legacy_description
            };

            var targets = GetProductTargets();

            var grid = new TargetGrid();
            grid.LoadData(targets);
            grid.TileClicked += ProductClickedHandler;

            var container = new StackLayout()
            {
                Padding = SelmerelSizes.EditorPadding,
                Children =
                {
                    updateDescriptionLabel,
                    grid
                }
            };

            SetScrollContent(container);
        }

        private IEnumerable<ITarget> GetProductTargets()
        {
            var products = ProductRepository.GetProductsForLegacyNonTalkbackUpdate().Distinct(new ProductComparer()).OrderBy(product => product.Type);

            var targets = new List<ITarget>();

            foreach (var product in products)
            {
                // A tile carries only the product ID and name, so a tap has to look the products
                // up again by ID.
                var target = TargetFactory.Create(TargetTypes.Product, product.Key.ProdId);
                target.Name = product.Name;

                targets.Add(target);
            }

            return targets;
        }

        private void ProductClickedHandler(ITarget target)
        {
            // Several products can share one ID, and variants on the FIXSW platform are left out
            // of the choice.
            var products = ProductRepository.GetProducts(target.ProdId).Where(p => p.Platform != ProductPlatform.FIXSW);

            // A single match goes straight to the version action sheet. More than one match first
            // asks for the hardware revision.
            if (products.Count() <= 1)
            {
                LegacyUpdateLoadPage.PushForProduct(products.First());
            }
            else
            {
                var page = new LegacyUpdateHwRevSelectPage(products);
                SelmerelNavigation.Current.PushAsync(page);
            }
        }
    }
}
