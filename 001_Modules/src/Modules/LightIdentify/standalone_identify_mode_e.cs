namespace JaldaLin
{
    // Identify mode of a light (the byte after each address of params 602/609), as the firmware numbers it.
    public enum standalone_identify_mode_e : byte
    {
        IDENTIFY_MODE_OFF = 0,
        IDENTIFY_MODE_ON = 1,
        Hologram = IDENTIFY_MODE_ON,
        PartyMode = 2
    }
}
