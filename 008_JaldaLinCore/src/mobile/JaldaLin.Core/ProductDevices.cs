namespace JaldaLin
{
    /// <summary>
    /// The lights of one product as last counted (Reset, then RefreshLightProduct for each light),
    /// and the state of a firmware broadcast to them.
    /// </summary>
    public class ProductDevices
    {
        public ProductLightsBroadcast LightsBroadcast { get; } = new ProductLightsBroadcast();

        public int CountTotal { get; private set; }

        public int MaxBuildNumber { get; private set; }

        public void Reset()
        {
            CountTotal = 0;
            MaxBuildNumber = 0;
        }

        public void RefreshLightProduct(ILight light)
        {
            CountTotal++;
            if (light.FirmwareVersionBuildNumber > MaxBuildNumber)
            {
                MaxBuildNumber = light.FirmwareVersionBuildNumber;
            }
        }
    }
}
