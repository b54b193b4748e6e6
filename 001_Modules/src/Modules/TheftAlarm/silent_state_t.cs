namespace JaldaLin
{
    // Siren state of a light's theft alarm (the alarm_siren_state preference and a light's AlarmSilent), as the
    // firmware numbers it: the siren locked is the silent state.
    public enum silent_state_t
    {
        ALARM_SIREN_OFF = 0,
        ALARM_SIREN_LOCK = 1,
        SilentOn = ALARM_SIREN_LOCK
    }
}
