using System.Collections.Generic;

namespace JaldaLin
{
    /// <summary>
    /// Products are the same product when their ids match (hardware revisions of one product).
    /// </summary>
    public class ProductComparer : IEqualityComparer<Product>
    {
        public bool Equals(Product x, Product y)
        {
            return x?.Id == y?.Id;
        }

        public int GetHashCode(Product product)
        {
            return product.Id;
        }
    }
}
