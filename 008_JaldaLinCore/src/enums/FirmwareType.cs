namespace JaldaLin
{
    /// <summary>
    /// Represents the type of the firmware.
    /// </summary>
    public enum FirmwareType
    {
        /// <summary>
        /// Undefined is 0 and is therefore the default value of this type.
        /// </summary>
        Undefined,
        ResourceCurrent,
        ResourceCustom,
        FileCurrent,
        FileLast,
        FileCustom,
        Current,
        Last,
        Custom,
        Box,
        ImportFile,
        Older,
        Latest,
    }
}
