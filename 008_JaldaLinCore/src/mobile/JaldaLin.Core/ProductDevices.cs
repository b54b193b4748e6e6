using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    /// <summary>
    /// The lights of one product as last counted (Reset, then RefreshLightProduct for each light, or for the list),
    /// and the state of a firmware broadcast to them.
    /// </summary>
    public class ProductDevices
    {
        private readonly Product _product;

        public ProductDevices(Product product)
        {
            _product = product;
        }

        public ProductLightsBroadcast LightsBroadcast { get; } = new ProductLightsBroadcast();

        public int CountTotal { get; private set; }

        public int MaxBuildNumber { get; private set; }

        // of the list: on the latest firmware, on an older one, holding a received update, rebooting into it
        public int CountLatest { get; private set; }
        public int CountNotLatest { get; private set; }
        public int CountToReset { get; private set; }
        public int CountResetting { get; private set; }
        public string LatestVersions { get; private set; } = "";
        public string NotLatestVersions { get; private set; } = "";

        public void Reset()
        {
            CountTotal = 0;
            MaxBuildNumber = 0;
            CountLatest = CountNotLatest = CountToReset = CountResetting = 0;
            LatestVersions = NotLatestVersions = "";
        }

        public void RefreshLightProduct(ILight light)
        {
            CountTotal++;
            if (light.FirmwareVersionBuildNumber > MaxBuildNumber)
            {
                MaxBuildNumber = light.FirmwareVersionBuildNumber;
            }
        }

        public void RefreshLightProduct(List<ILight> lights)
        {
            Reset();
            var latest = GetProductLatestVersion();
            var latestVersions = new SortedSet<string>();
            var notLatestVersions = new SortedSet<string>();
            foreach (var light in lights)
            {
                RefreshLightProduct(light);
                var version = FirmwareVersion.CreateFromVersionNumber(light.FirmwareVersionBuildNumber);
                if (light.RebootedAt > 0 && light.UpdatedAt < light.RebootedAt)
                {
                    CountResetting++;
                }
                else if (light.IsUpdateAvailable)
                {
                    CountToReset++;
                }
                else if (latest != null && version.CompareTo(latest) >= 0)
                {
                    CountLatest++;
                    latestVersions.Add(version.VersionStringUser);
                }
                else
                {
                    CountNotLatest++;
                    notLatestVersions.Add(version.VersionStringUser);
                }
            }
            LatestVersions = string.Join(", ", latestVersions);
            NotLatestVersions = string.Join(", ", notLatestVersions);
        }

        // a bridge product has no lights to count
        public void RefreshBoxProduct()
        {
            Reset();
        }

        public FirmwareVersion GetProductLatestVersion()
        {
            return _product.Firmwares.GetLatest();
        }

        public bool CanStartAutoUpdate()
        {
            return CountNotLatest > 0 && CountToReset == 0 && CountResetting == 0 && !LightsBroadcast.IsBroadcasting();
        }
    }
}
