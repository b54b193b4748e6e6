/*
 * Firmware upload outcomes passed to OnFinish; None is 0 and Success is 1.
 */
namespace JaldaLin
{
	public enum PeripheralFirmwareUploadResult
	{
		None = 0,
		Success,
		Resource,
		FileName,
		FlashTest,
		Size,
		Write,
		Crc,
		Timeout,
		UserBreak,
		Disconnected
	}
}
