/*
 * Firmware upload callbacks: progress against size, formatting progress, and a final result.
 */
namespace JaldaLin
{
	public interface IPeripheralFirmwareUploadListener : IListener
	{
		void OnProgress(int progress, int size);
		void OnFormatting(int progress);
		void OnFinish(PeripheralFirmwareUploadResult result);
	}
}
