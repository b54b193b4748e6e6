namespace JaldaLin
{
    // The parts a restore loads: the bits BackupReader tests in its load mode.
    public enum BackupLoadMode
    {
        Programs = 1,
        Targets = 2,
        Colors = 4,
        LedPins = 8,
        Region = 16,
        LedBrightness = 32,
        Settings = 64
    }
}
