namespace JaldaLin
{
    public static class BridgeHelper
    {
        /// <summary>The product a bridge is, from the name it advertises.</summary>
        public static ProductKey GetProductKey(string name)
        {
            return SelmerelPeripheralHelper.GetSelmerelPeripheralProductKey(name);
        }
    }
}
