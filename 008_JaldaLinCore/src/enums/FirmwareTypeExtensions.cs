namespace JaldaLin
{
    /// <summary>
    /// Where a firmware of a given type lives: an embedded resource or a file in one of the firmware folders.
    /// </summary>
    public static class FirmwareTypeExtensions
    {
        public static bool IsResource(this FirmwareType type)
        {
            return type == FirmwareType.ResourceCurrent || type == FirmwareType.ResourceCustom
                || type == FirmwareType.Older || type == FirmwareType.Latest;
        }

        public static bool IsFile(this FirmwareType type)
        {
            return type != FirmwareType.Undefined && type != FirmwareType.Box && !type.IsResource();
        }

        public static bool IsCurrent(this FirmwareType type)
        {
            return type == FirmwareType.Current || type == FirmwareType.FileCurrent
                || type == FirmwareType.ResourceCurrent || type == FirmwareType.Latest;
        }

        public static bool IsLast(this FirmwareType type)
        {
            return type == FirmwareType.Last || type == FirmwareType.FileLast;
        }

        public static bool IsCustom(this FirmwareType type)
        {
            return type == FirmwareType.Custom || type == FirmwareType.FileCustom || type == FirmwareType.ResourceCustom;
        }

        public static string ToDirectory(this FirmwareType type)
        {
            if (type.IsLast())
            {
                return "last";
            }
            return type.IsCustom() ? "custom" : "current";
        }
    }
}
