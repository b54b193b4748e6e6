namespace JaldaLin
{
	/// <summary>
	/// Reads or sets the firmware update mode, kept in two preferences that must stay in step.
	/// </summary>
	public static class UpdateTools
	{
		public static FirmwareUpdateMode UpdateMode(FirmwareUpdateMode mode = FirmwareUpdateMode.Unknown)
		{
			// For Unknown, a mode that was never stored is seeded from the auto-update flag (true
			// gives Auto, false gives Manual) and then returned.
			if (mode == FirmwareUpdateMode.Unknown)
			{
				if (SelmerelPref.update_mode == FirmwareUpdateMode.Unknown)
				{
					SelmerelPref.update_mode = SelmerelPref.sp_auto_update ? FirmwareUpdateMode.Auto : FirmwareUpdateMode.Manual;
				}
			}
			else
			{
				// Setting any mode rewrites the auto flag to match, deletes every queued task and
				// restarts the scheduler, even when the mode is unchanged.
				SelmerelPref.update_mode = mode;
				SelmerelPref.sp_auto_update = mode == FirmwareUpdateMode.Auto;

				FirmwareBroadcastScheduler.Current.DeleteAll();
				FirmwareBroadcastScheduler.Current.Start();
			}

			return SelmerelPref.update_mode;
		}
	}
}
