/*
 * Wraps ProductRepository so that each change to the product set is followed by
 * DataService.Instance.RefreshProductInfos, keeping the data service in step. It also filters
 * hidden products out of light lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public static class ProductRepositoryHelper
    {
        public static void AddDummyCustom()
        {
            ProductRepository.AddDummyCustom();
            DataService.Instance.RefreshProductInfos();
        }

        public static void Init()
        {
            // Passes in the custom, last and current firmware directories, the sp_rf_region
            // preference and all bundled resources.
            ProductRepository.Init(SelmerelFileTools.FirmwaresCustomDirectory, SelmerelFileTools.FirmwaresLastDirectory, SelmerelFileTools.FirmwaresCurrentDirectory, SelmerelPref.sp_rf_region, ResourceHelper.GetAllResources());
            DataService.Instance.RefreshProductInfos();
        }

        public static IEnumerable<Product> GetLights(bool hasTalkback)
        {
            return ProductRepository.GetLights(hasTalkback)
                .Where(p => p.Hidden == false);
        }
    }
}
