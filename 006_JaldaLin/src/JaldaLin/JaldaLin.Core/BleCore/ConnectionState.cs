/*
 * Connection lifecycle of a peripheral, with Disconnected as the zero default.
 */
namespace JaldaLin.BleCore
{
	public enum ConnectionStates
	{
		Disconnected,
		Connecting,
		Connected
	}
}
