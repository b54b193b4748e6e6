namespace JaldaLin
{
    /// <summary>
    /// The preferences of the sidebar's jobs (runtime, theft alarm options), by their stored keys.
    /// </summary>
    public static partial class SelmerelPref
    {
        public static float runtime
        {
            get => PowerSchemePref.GetRuntime();
            set => PowerSchemePref.SetRuntime(value);
        }

        public static int alarm_sensitivity
        {
            get => Pref.Get("alarm_sensitivity", 0);
            set => Pref.Set("alarm_sensitivity", value);
        }

        public static bool alarm_permanent
        {
            get => Pref.Get("alarm_permanent", false);
            set => Pref.Set("alarm_permanent", value);
        }

        public static bool alarm_blink
        {
            get => Pref.Get("alarm_blink", false);
            set => Pref.Set("alarm_blink", value);
        }

        public static bool sp_expert_mode
        {
            get => Pref.Get("sp_expert_mode", false);
            set => Pref.Set("sp_expert_mode", value);
        }

        public static int sp_last_used_target_id
        {
            get => Pref.Get("sp_last_used_target_id", 0);
            set => Pref.Set("sp_last_used_target_id", value);
        }

        public static bool seamless_runtime
        {
            get => Pref.Get("seamless_runtime", false);
            set => Pref.Set("seamless_runtime", value);
        }

        public static int standby_on_mode
        {
            get => Pref.Get("standby_on_mode", 0);
            set => Pref.Set("standby_on_mode", value);
        }

        public static int standby_on_hour
        {
            get => Pref.Get("standby_on_hour", 20);
            set => Pref.Set("standby_on_hour", value);
        }

        public static int standby_on_minute
        {
            get => Pref.Get("standby_on_minute", 0);
            set => Pref.Set("standby_on_minute", value);
        }

        public static int standby_off_mode
        {
            get => Pref.Get("standby_off_mode", 0);
            set => Pref.Set("standby_off_mode", value);
        }

        public static int standby_off_hour
        {
            get => Pref.Get("standby_off_hour", 20);
            set => Pref.Set("standby_off_hour", value);
        }

        public static int standby_off_minute
        {
            get => Pref.Get("standby_off_minute", 0);
            set => Pref.Set("standby_off_minute", value);
        }

        public static bool reset_lights
        {
            get => Pref.Get("reset_lights", true);
            set => Pref.Set("reset_lights", value);
        }

        public static bool reset_crmx
        {
            get => Pref.Get("reset_crmx", false);
            set => Pref.Set("reset_crmx", value);
        }

        public static bool reset_bluetooth
        {
            get => Pref.Get("reset_bluetooth", false);
            set => Pref.Set("reset_bluetooth", value);
        }
    }
}
