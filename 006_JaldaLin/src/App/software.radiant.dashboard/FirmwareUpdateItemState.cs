namespace JaldaLin
{
    // the state of a LightsFirmwareUpdateItemLegacy (0: nothing started)
    public static class FirmwareUpdateItemState
    {
        public const int InProgress = 1;
        public const int Finished = 2;
        public const int Failed = 3;
    }
}
