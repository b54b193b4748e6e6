namespace JaldaLin
{
    // The parts a restore replaces instead of adding to: the bits BackupReader tests in its overwrite mode.
    public enum BackupOverwriteMode
    {
        Programs = 1,
        Targets = 2,
        Colors = 4
    }
}
