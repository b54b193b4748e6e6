/*
 * Converts a reminder delay into an absolute Unix time in milliseconds and later tests whether
 * that time has passed.
 */
using System;
using System.Globalization;

namespace JaldaLin
{
    public class Reminder
    {
        private const string TAG = "Reminder";

        public static long Remind(TimeSpan remindTimestamp)
        {
            Logger.Info(TAG, "", nameof(Remind));
            DateTime total = DateTime.UtcNow + remindTimestamp;
            // UtcNow plus one hour gives the current Unix milliseconds plus 3,600,000.
            long remindTimestampMs = new DateTimeOffset(total).ToUnixTimeMilliseconds();
            Logger.Info(TAG, $"Total:{total.ToString(CultureInfo.InvariantCulture)}, Remind in:{remindTimestamp}, Remind In ms: {remindTimestampMs}", nameof(Remind));
            return remindTimestampMs;
        }

        public static bool Check(long remindTimestamp)
        {
            Logger.Info(TAG, "", nameof(Check));
            long utcNow_Ms = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
            Logger.Info(TAG, $"Now:{utcNow_Ms}, RemindTime:{remindTimestamp}", nameof(Check));
            // Strictly earlier than now counts as due, so 0 and -1 are always due.
            return remindTimestamp < utcNow_Ms;
        }
    }
}
