using System;

namespace JaldaLin
{
    /// <summary>
    /// What a backup restores or overwrites: the bits BackupReader tests in its load and overwrite modes.
    /// </summary>
    [Flags]
    public enum BackupMode
    {
        BackupPrograms = 1,
        BackupTargets = 2,
        BackupGroups = 4,
        LIGHTS = 8,
        Range = 16,
        BackupSettings = 32,
        LightDMX = 256, // a bit BackupReader never applies: ImportDetector only test-reads with it
        MaskDMX = LightDMX,
        BackupMaps = 128,
        ALL = 0xFF,
        All = ALL
    }
}
