namespace JaldaLin
{
    // Battery priority of a light with internal and external battery (param 25), as the firmware numbers it.
    public enum intext_batt_mode_e
    {
        INTEXT_BATT_MODE_NONE,
        INTEXT_BATT_MODE_OFF,
        INTEXT_BATT_MODE_INTTHEN_EXT,
        INTEXT_BATT_MODE_EXT_THEN_INT,
        INTEXT_BATT_MODE_ONLY_EXT,
        INTEXT_BATT_MODE_ONLY_INT
    }
}
