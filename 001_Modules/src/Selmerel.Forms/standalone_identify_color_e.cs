namespace JaldaLin
{
    // Colour a light identifies with.
    public enum standalone_identify_color_e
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
