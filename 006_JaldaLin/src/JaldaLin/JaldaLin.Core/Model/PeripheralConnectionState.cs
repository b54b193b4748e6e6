/*
 * Same members in the same order as BleCore ConnectionStates, so their values 0-2 match.
 */
namespace JaldaLin
{
	public enum PeripheralConnectionState
	{
		Disconnected,
		Connecting,
		Connected
	}
}
