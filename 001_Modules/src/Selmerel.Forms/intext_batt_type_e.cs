namespace JaldaLin
{
    // Type of the external battery attached to a light, as the firmware numbers it.
    public enum intext_batt_type_e
    {
        INTEXT_BATT_TYPE_NONE,
        INTEXT_BATT_TYPE_SMALL,
        INTEXT_BATT_TYPE_LARGE
    }
}
