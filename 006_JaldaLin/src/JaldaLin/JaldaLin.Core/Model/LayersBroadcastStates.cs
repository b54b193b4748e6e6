/*
 * The result passed to OnFinish of ILayersBroadcastListener; None is zero.
 */
namespace JaldaLin
{
	public enum LayersBroadcastResult
	{
		None,
		Success,
		Cancelled,
		Failed
	}
}
