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
    }
}
