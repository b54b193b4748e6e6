using System;
using System.Globalization;

namespace JaldaLin
{
    /// <summary>
    /// Runtime and standby schedule settings: the runtime in the preferences, and the bridge's standby alarms
    /// (s5011 replies "&lt;unix secs X16&gt;&lt;type X4&gt;", type 1 = standby on, 2 = standby off).
    /// </summary>
    public static class PowerSchemePref
    {
        private const String TAG = "PowerSchemePref";

        public static bool StandbyOnValid { get; set; }
        public static bool StandbyOffValid { get; set; }

        private static IPrefService Pref => SelmerelContainer.Current.Resolve<IPrefService>();

        public static bool SendToAllLights => SelmerelPref.runtime_send_to_all;

        public static bool IsSeamlessModeEnabled
        {
            get => SelmerelPref.talkbackplus || Pref.Get("seamless_runtime", false);
            set => Pref.Set("seamless_runtime", value);
        }

        public static float GetRuntime()
        {
            return Pref.Get("runtime", 12f);
        }

        public static void SetRuntime(float runtime)
        {
            Pref.Set("runtime", runtime);
        }

        public static void ParseAlarmStatus(string s)
        {
            Logger.Info(TAG, $"s:{s}");
            if (s.Length != 20)
            {
                return;
            }

            var timestamp = long.Parse(s.Substring(0, 16), NumberStyles.HexNumber);
            var type = (UTC_ALARM_STANDBY)int.Parse(s.Substring(16, 4), NumberStyles.HexNumber);
            var time = DateTimeOffset.FromUnixTimeSeconds(timestamp).ToLocalTime();
            var prefix = type == UTC_ALARM_STANDBY.ON ? "standby_on" : "standby_off";

            Pref.Set($"{prefix}_mode", timestamp == 0 ? 0 : 1);
            Pref.Set($"{prefix}_hour", time.Hour);
            Pref.Set($"{prefix}_minute", time.Minute);
            if (type == UTC_ALARM_STANDBY.ON)
            {
                StandbyOnValid = true;
            }
            else
            {
                StandbyOffValid = true;
            }
        }
    }
}
