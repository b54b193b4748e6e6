/*
 * RF link modes with explicit codes; RF_LINK_RX_IDLE is 4, after RF_LINK_UNDEF at 3.
 */
namespace JaldaLin
{
	public enum RfLink
	{
		RF_LINK_TX_IDLE = 0,
		RF_LINK_TX = 1,
		RF_LINK_RX = 2,
		RF_LINK_UNDEF = 3,
		RF_LINK_RX_IDLE = 4
	}
}
