/*
 * Layer transmit package kinds: Null (0), Call (1) and Edit (2).
 */
namespace JaldaLin
{
	public enum LayerTransmitPackageType
	{
		Null = 0,
		Call,
		Edit
	}
}
