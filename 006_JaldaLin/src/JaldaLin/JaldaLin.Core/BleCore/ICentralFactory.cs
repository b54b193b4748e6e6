/*
 * Produces an ICentral for a descriptor UUID and an optional service UUID.
 */
namespace JaldaLin.BleCore
{
	public interface ICentralFactory
	{
		ICentral GetCentral(string descriptorUuid, string serviceUuid = null);
	}
}
