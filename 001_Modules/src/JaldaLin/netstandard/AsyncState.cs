namespace JaldaLin
{
	public enum LegacyAsyncState
	{
		/// <summary>
		/// Sending a magic packet to the light device.
		/// </summary>
		MAGIC_PACKET = 1,
		/// <summary>
		/// Sending bulb update firmware to a light device.
		/// </summary>
		UPLOAD = 2,
		/// <summary>
		/// STOPPED is 4 here but 5 in LegacyState, so a numeric cast between the two enums does not
		/// map it.
		/// </summary>
		STOPPED = 4
	}
}
