namespace JaldaLin
{
    // Identify colour (the first byte of params 602/609), as the firmware numbers it.
    public enum standalone_identify_color_e : byte
    {
        White,
        Red,
        Green,
        Blue,
        Cyan,
        Fuchsia,
        Yellow,
        Hologram,
        PartyModeEX
    }
}
