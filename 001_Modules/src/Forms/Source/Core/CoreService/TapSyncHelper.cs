using System;

namespace JaldaLin
{
    /// <summary>
    /// The beat that programs follow: tapped on a tile by hand, or detected by the bridge.
    /// </summary>
    public static class TapSyncHelper
    {
        private const String TAG = "TapSyncHelper";

        private const int MIN_INTERVAL_MS = 200;
        private const int MAX_INTERVAL_MS = 2000;

        private static DateTime _lastTap = DateTime.MinValue;

        public static event Action Changed;

        public static int TapSyncInterval { get; set; } = 500;

        public static int Interval10ms => TapSyncInterval / 10;

        public static bool IsManualBeat { get; private set; }

        public static bool NoAutoBpm { get; set; }

        public static void Reset()
        {
            TapSyncInterval = 500;
            _lastTap = DateTime.MinValue;
            SetManualBeat(false);
        }

        public static int GetBPM()
        {
            return TapSyncInterval > 0 ? 60000 / TapSyncInterval : 0;
        }

        public static void SetManualBeat(bool manual)
        {
            IsManualBeat = manual;
            Changed?.Invoke();
        }

        public static bool LauncherTileTappedHandler()
        {
            var now = DateTime.UtcNow;
            var interval = (int)(now - _lastTap).TotalMilliseconds;
            _lastTap = now;
            if (interval < MIN_INTERVAL_MS || interval > MAX_INTERVAL_MS)
            {
                return false;
            }
            TapSyncInterval = interval;
            Logger.Info(TAG, $"tapped interval:{interval}");
            SetManualBeat(true);
            return true;
        }

        public static void SetBridgeDetectedInterval(int interval10ms)
        {
            if (IsManualBeat || interval10ms <= 0)
            {
                return;
            }
            TapSyncInterval = interval10ms * 10;
            Changed?.Invoke();
        }

        public static void SetBridgeDetectedIntervalFromString(string value)
        {
            if (int.TryParse(value, out var interval10ms))
            {
                SetBridgeDetectedInterval(interval10ms);
            }
        }
    }
}
