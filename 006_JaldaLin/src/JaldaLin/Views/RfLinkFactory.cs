/*
 * Maps an RF link state reported as text or as an integer to an RfLink value and tells whether a
 * value counts as idle.
 */
using System;

namespace JaldaLin
{
    public static class RfLinkFactory
    {
        /// <summary>
        /// The checks run in order, so the exact strings "TX: IDLE" and "RX: NO LINK" are tested
        /// before their "TX: " and "RX: " prefixes. Matching is case-sensitive. A status starting
        /// with "STOPPED" also counts as TX idle, and anything else is RF_LINK_UNDEF. A null status
        /// throws.
        /// </summary>
        public static RfLink FromString(string status)
        {
            if (status.Equals("TX: IDLE"))
            {
                return RfLink.RF_LINK_TX_IDLE;
            }

            if (status.StartsWith("TX: ", StringComparison.InvariantCulture))
            {
                return RfLink.RF_LINK_TX;
            }

            if (status.Equals("RX: NO LINK"))
            {
                return RfLink.RF_LINK_RX_IDLE;
            }

            if (status.StartsWith("RX: ", StringComparison.InvariantCulture))
            {
                return RfLink.RF_LINK_RX;
            }

            if (status.StartsWith("STOPPED", StringComparison.InvariantCulture))
            {
                return RfLink.RF_LINK_TX_IDLE;
            }

            return RfLink.RF_LINK_UNDEF;
        }

        public static RfLink FromInt32(int status)
        {
            // Zero or a negative value means TX idle, and any positive value means TX; this form
            // never yields an RX state.
            if (status <= 0)
            {
                return RfLink.RF_LINK_TX_IDLE;
            }

            return RfLink.RF_LINK_TX;
        }

        public static bool IsRfIdle(RfLink rfLinkStatus)
        {
            if (rfLinkStatus == RfLink.RF_LINK_TX_IDLE || rfLinkStatus == RfLink.RF_LINK_RX_IDLE)
            {
                return true;
            }

            return false;
        }
    }
}
