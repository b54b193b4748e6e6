/*
 * Options for deferring a firmware install; None is last (4), not zero.
 */
namespace JaldaLin
{
	public enum PeripheralFirmwareUploadDelayConfirmation
	{
		Later,
		ReminIn1Hour,
		RemindIn24Hours,
		Install,
		None,
	}
}
