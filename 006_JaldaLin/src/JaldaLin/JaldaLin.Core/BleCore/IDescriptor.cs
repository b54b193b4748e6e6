/*
 * A descriptor that exposes only its raw byte value, readable and writable.
 */
namespace JaldaLin.BleCore
{
	public interface IDescriptor
	{
		byte[] Value { get; set; }
	}
}
