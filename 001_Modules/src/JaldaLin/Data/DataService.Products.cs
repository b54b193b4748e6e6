using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    /// <summary>
    /// The part of DataService that works with the product catalogue.
    /// </summary>
    public partial class DataService
    {
        public IEnumerable<Product> ExcludeWithExistingTargets(IEnumerable<Product> products)
        {
            var prodIds = FindTargets(t => t.Type == TargetTypes.Product).Select(t => t.ProdId).ToList();
            return products.Where(p => !prodIds.Contains(p.Key.ProdId)).ToList();
        }
    }
}
