using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    /// <summary>
    /// The part of DataService that works with the product catalogue.
    /// </summary>
    public partial class DataService
    {
        public List<ProductInfo> ProductsInfos { get; private set; } = new List<ProductInfo>();

        public void RefreshProductInfos()
        {
            var products = ProductRepository.GetProductsForRefresh().ToList();
            products.ForEach(p => p.Devices.Reset());
            foreach (var light in GetLights())
            {
                products.FirstOrDefault(p => p.Id == light.ProdId && p.HwRev == light.HwRev)?.Devices.RefreshLightProduct(light);
            }
            ProductsInfos = products.Select(p => new ProductInfo(p)).ToList();
            OnPropertyChanged(nameof(ProductsInfos));
        }

        public IEnumerable<Product> ExcludeWithExistingTargets(IEnumerable<Product> products)
        {
            var prodIds = FindTargets(t => t.Type == TargetTypes.Product).Select(t => t.ProdId).ToList();
            return products.Where(p => !prodIds.Contains(p.Key.ProdId)).ToList();
        }
    }
}
