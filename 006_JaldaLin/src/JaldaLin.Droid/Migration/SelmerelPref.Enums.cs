using System;

namespace JaldaLin
{
    /// <summary>
    /// The preferences of the live code that are stored as enums.
    /// </summary>
    public static partial class SelmerelPref
    {
        public static silent_state_t alarm_siren_state
        {
            get => (silent_state_t)Pref.Get("alarm_siren_state", (int)default(silent_state_t));
            set => Pref.Set("alarm_siren_state", (int)value);
        }

        public static standalone_identify_mode_e identify_mode
        {
            get => (standalone_identify_mode_e)Pref.Get("identify_mode", (int)standalone_identify_mode_e.Hologram);
            set => Pref.Set("identify_mode", (int)value);
        }

        public static standalone_identify_color_e identify_color
        {
            get => (standalone_identify_color_e)Pref.Get("identify_color", (int)default(standalone_identify_color_e));
            set => Pref.Set("identify_color", (int)value);
        }

        public static FirmwareUpdateMode update_mode
        {
            get => (FirmwareUpdateMode)Pref.Get("update_mode", (int)default(FirmwareUpdateMode));
            set => Pref.Set("update_mode", (int)value);
        }

        public static AppMode app_mode
        {
            get => (AppMode)Pref.Get("app_mode", (int)default(AppMode));
            set => Pref.Set("app_mode", (int)value);
        }
    }
}
