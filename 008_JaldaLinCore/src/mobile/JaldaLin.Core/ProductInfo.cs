namespace JaldaLin
{
    /// <summary>
    /// What the update screens show of one product: its firmwares (latest, last, custom) and its lights' newest build.
    /// </summary>
    public class ProductInfo
    {
        private readonly Product _product;

        public ProductInfo(Product product)
        {
            _product = product;
        }

        public ProductKey Key
        {
            get { return _product.Key; }
        }

        public ProductFirmwareCollection Firmwares
        {
            get { return _product.Firmwares; }
        }

        public FirmwareVersion Latest
        {
            get { return Firmwares.GetLatest(); }
        }

        public FirmwareVersion Last
        {
            get { return Firmwares.GetLast(); }
        }

        public FirmwareVersion Custom
        {
            get { return Firmwares.GetCustom(); }
        }

        public bool IsBridge
        {
            get { return ProductId.IsBox(Key); }
        }

        public int MaxBuildNumber
        {
            get { return _product.Devices.MaxBuildNumber; }
        }

        public void OnBroadcastStart(FirmwareBroadcast broadcast)
        {
            _product.Devices.LightsBroadcast.State = ProductLightsBroadcast.States.Broadcasting;
            _product.Devices.LightsBroadcast.OnBroadcastStarted(broadcast.BroadcastId);
        }

        public void OnBroadcastStop()
        {
            _product.Devices.LightsBroadcast.OnBroadcastFinished(true);
        }

        public bool CanStartAction()
        {
            return !_product.Devices.LightsBroadcast.IsBroadcasting();
        }
    }
}
