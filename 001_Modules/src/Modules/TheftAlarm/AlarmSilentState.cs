using JaldaLin;

namespace Selmerel
{
    // The siren states the light pages compare a light's AlarmSilent with.
    public static class AlarmSilentState
    {
        public const silent_state_t AlarmLocked = silent_state_t.SilentOn;
    }
}
