namespace JaldaLin
{
	/// <summary>
	/// Values run from 0 to 5. UNKNOWN is 0, so default(LegacyState) and unassigned fields read as
	/// UNKNOWN.
	/// </summary>
	public enum LegacyState
	{
		/// <summary>
		/// State is unknown or has been reset.
		/// </summary>
		UNKNOWN = 0,
		/// <summary>
		/// Sending a magic packet to the light device.
		/// </summary>
		MAGIC_PACKET = 1,
		/// <summary>
		/// Sending bulb update firmware to a light device.
		/// </summary>
		UPLOAD = 2,
		/// <summary>
		/// An error has occurred.
		/// </summary>
		ERROR = 3,
		/// <summary>
		/// The operation finished.
		/// </summary>
		FINISHED = 4,
		/// <summary>
		/// The last operation was stopped while running.
		/// </summary>
		STOPPED = 5,
	}
}
