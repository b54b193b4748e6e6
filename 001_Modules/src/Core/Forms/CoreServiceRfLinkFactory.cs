/*
 * Maps the RF link status, whether it comes as text or as a number, onto CoreServiceRfLink values,
 * and tells whether a value counts as idle.
 */
namespace JaldaLin
{
    public static class CoreServiceRfLinkFactory
    {
        public static CoreServiceRfLink FromString(string status)
        {
            if (status.Equals("TX: IDLE")) { return CoreServiceRfLink.RF_LINK_TX_IDLE; }
            if (status.StartsWith("TX: ", System.StringComparison.InvariantCulture)) { return CoreServiceRfLink.RF_LINK_TX; }
            if (status.Equals("RX: NO LINK")) { return CoreServiceRfLink.RF_LINK_RX_IDLE; }
            if (status.StartsWith("RX: ", System.StringComparison.InvariantCulture)) { return CoreServiceRfLink.RF_LINK_RX; }
            if (status.StartsWith("STOPPED", System.StringComparison.InvariantCulture)) { return CoreServiceRfLink.RF_LINK_TX_IDLE; }
            return CoreServiceRfLink.RF_LINK_UNDEF;
        }

        /// <summary>
        /// Zero and negative values count as idle, and any positive value counts as transmitting.
        /// </summary>
        public static CoreServiceRfLink FromInt32(int status)
        {
            return (status <= 0) ? CoreServiceRfLink.RF_LINK_TX_IDLE : CoreServiceRfLink.RF_LINK_TX;
        }

        public static bool IsRfIdle(CoreServiceRfLink rfLinkStatus)
        {
            return rfLinkStatus == CoreServiceRfLink.RF_LINK_TX_IDLE || rfLinkStatus == CoreServiceRfLink.RF_LINK_RX_IDLE;
        }
    }
}
