using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    /// <summary>
    /// The part of DataService that the firmware broadcast reports from: lights of a product per firmware version.
    /// </summary>
    public partial class DataService
    {
        public Dictionary<int, int> GetProductInfoStatistics(ProductKey key)
        {
            return FindLights(l => IsProduct(l, key))
                .GroupBy(l => l.FirmwareVersionBuildNumber)
                .ToDictionary(g => g.Key, g => g.Count());
        }
    }
}
