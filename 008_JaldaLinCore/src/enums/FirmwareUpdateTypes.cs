namespace JaldaLin
{
    /// <summary>
    /// Represents the file comparison types used in the firmware update process.
    /// </summary>
    public enum FirmwareUpdateTypes
    {
        /// <summary>
        /// Compares the the latest file in folder and box's version
        /// </summary>
        Latest,
        /// <summary>
        /// Compares the last file in folder and box's version
        /// </summary>
        Last,
        /// <summary>
        /// Compares the selected file and box's version
        /// </summary>
        Custom,
        /// <summary>
        /// Default counts on to 3, and Manual is another name for it. Latest (0) is the default
        /// value of this type.
        /// </summary>
        Default,
        Manual = Default,
    }
}
