namespace JaldaLin
{
    // How a light shows that it is identified.
    public enum standalone_identify_mode_e
    {
        IDENTIFY_MODE_OFF,
        IDENTIFY_MODE_ON,
        PartyMode,
        Hologram
    }
}
