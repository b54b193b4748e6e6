namespace JaldaLin
{
    // Siren state of the theft alarm (param 5002): on, delayed, off (the old default 2), or the control panel locked.
    public enum silent_state_t
    {
        ALARM_SIREN_ON = 0,
        ALARM_SIREN_DELAYED = 1,
        ALARM_SIREN_OFF = 2,
        ALARM_SIREN_LOCK = 3,
        SilentOn = ALARM_SIREN_LOCK
    }
}
