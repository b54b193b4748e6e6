using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    /// <summary>
    /// The targets TargetFactory makes for products of the catalogue.
    /// </summary>
    public static partial class TargetFactory
    {
        public static ITarget Create(Product product)
        {
            return CreateForProduct(product.Key.ProdId, product.Name);
        }

        public static IEnumerable<ITarget> Create(IEnumerable<Product> products)
        {
            return products.Select(Create).ToList();
        }
    }
}
