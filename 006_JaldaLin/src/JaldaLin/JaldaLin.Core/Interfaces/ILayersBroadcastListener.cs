/*
 * Callbacks for a layers broadcast: start, percent progress with info, and a final
 * LayersBroadcastResult.
 */
namespace JaldaLin {
	public interface ILayersBroadcastListener
	{
		void OnStart();
		void OnProgress(int percent, string info);
		void OnFinish(LayersBroadcastResult result);
	}
}
