using System;
using System.Globalization;

namespace JaldaLin
{
    public static class PowerSchemeHelper
    {
        public static bool StandbyOnValid = false;
        public static bool StandbyOffValid = false;
        public static Action Changed = null;

        public static bool SendToAllLights
        {
            get { return SelmerelPref.StandbyToAllLights; }
            set { SelmerelPref.StandbyToAllLights = value; }
        }

        public static bool IsSeamlessModeEnabled
        {
            get { return TalkbackStatus.IsEnabled || SelmerelPref.SeamlessRuntime; }
            set { SelmerelPref.SeamlessRuntime = value; }
        }

        public static void SetRuntime(float i, bool toAllLights)
        {
            SetRuntime(i, true, toAllLights);
        }

        public static void SetRuntimeNoSendOut(float i)
        {
            SetRuntime(i, false, false);
        }

        private static void SaveStandby(UTC_ALARM_STANDBY type, StandbySchedule schedule)
        {
            if (type == UTC_ALARM_STANDBY.ON)
            {
                SelmerelPref.StandbyOnMode = schedule.Mode;
                SelmerelPref.StandbyOnHour = schedule.Hour;
                SelmerelPref.StandbyOnMinute = schedule.Minute;
                StandbyOnValid = true;
            }
            else if (type == UTC_ALARM_STANDBY.OFF)
            {
                SelmerelPref.StandbyOffMode = schedule.Mode;
                SelmerelPref.StandbyOffHour = schedule.Hour;
                SelmerelPref.StandbyOffMinute = schedule.Minute;
                StandbyOffValid = true;
            }
            else
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        public static float SchemeToRuntime(int scheme)
        {
            switch (scheme)
            {
                case 1:
                    return 8f;
                case 2:
                    return 5f;
                default:
                    return 12f;
            }
        }

        public static float GetRuntime()
        {
            return SelmerelPref.Runtime;
        }

        private static int RuntimeToScheme(double runtime)
        {
            if (runtime <= 5)
            {
                return 2;
            }
            if (runtime <= 8)
            {
                return 1;
            }
            return 0;
        }

        private static void ValueChanged(bool toAllLights)
        {
            var c = new BoxCommand();
            if (toAllLights)
            {
                c.AddTarget(TargetFactory.Create(TargetTypes.TargetBroadcast, 0));
            }

            var r = SelmerelPref.Runtime;

            c.AddParam(2061, ((int) r*32768).ToString());
            c.AddParam(55, RuntimeToScheme(r));

            CoreService.Current.StopTransmit(true, 0);
            CoreService.Current.SendCommand(c, true, 0, false);
        }

        private static void SetRuntime(float i, bool sendOut, bool toAllLights)
        {
            SelmerelPref.Runtime = i;
            if (sendOut)
            {
                ValueChanged(toAllLights);
            }
        }

        public static StandbySchedule GetPowerUpSchedule()
        {
            return new StandbySchedule
            {
                Mode = SelmerelPref.StandbyOnMode,
                Hour = SelmerelPref.StandbyOnHour,
                Minute = SelmerelPref.StandbyOnMinute
            };
        }

        public static StandbySchedule GetPowerDownSchedule()
        {
            return new StandbySchedule
            {
                Mode = SelmerelPref.StandbyOffMode,
                Hour = SelmerelPref.StandbyOffHour,
                Minute = SelmerelPref.StandbyOffMinute
            };
        }

        public static void SetStandbySchedule(UTC_ALARM_STANDBY type, StandbySchedule schedule)
        {
            long timestamp = 0;
            if (schedule.Active)
            {
                var dtn = DateTime.Now;
                DateTime dtd;
                dtd = dtn.Date;
                dtd = dtd.AddHours(schedule.Hour);
                dtd = dtd.AddMinutes(schedule.Minute);
                if (dtn > dtd)
                {
                    dtd = dtd.AddDays(1);
                }
                timestamp = new DateTimeOffset(dtd.ToUniversalTime()).ToUnixTimeSeconds();
            }

            var value = string.Format("{0:X16}{1:X4}", timestamp, (int) type);

            CoreService.Current.StopTransmit(true, 0);
            var c = new BoxCommand {IsNoTargetCommand = true};
            c.AddParam(5010, value);
            CoreService.Current.SendCommand(c, true, 0, false);

            SaveStandby(type, schedule);

            Changed?.Invoke();
        }

        private static void UpdateSchedule(UTC_ALARM_STANDBY type, StandbySchedule schedule)
        {
            SaveStandby(type, schedule);

            Changed?.Invoke();
        }

        public static void ParseAlarmStatus(string s)
        {
            if (s.Length != 20)
            {
                return;
            }

            var timestampString = s.Substring(0, 16);
            var typeString = s.Substring(16, 4);

            var timestamp = long.Parse(timestampString, NumberStyles.HexNumber);
            var type = (UTC_ALARM_STANDBY) int.Parse(typeString, NumberStyles.HexNumber);

            var schedule = new StandbySchedule();
            if (timestamp == 0)
            {
                schedule.Active = false;
            }
            else
            {
                schedule.Active = true;
                var dt = DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
                schedule.Hour = dt.Hour;
                schedule.Minute = dt.Minute;
            }

            UpdateSchedule(type, schedule);
        }

        public static void SetPowerDown()
        {
            SendStandby(true);
        }

        public static void SetPowerUp()
        {
            SendStandby(false);
        }

        private static void SendStandby(bool standby)
        {
            var c = new BoxCommand();
            if (SendToAllLights)
            {
                c.AddTarget(TargetFactory.Create(TargetTypes.TargetBroadcast, 0));
            }

            c.AddParam(38, standby ? "1" : "0");

            CoreService.Current.StopTransmit(true, 0);
            CoreService.Current.SendCommand(c, true, 0, false);
        }

        public static string GetFormattedTime(StandbySchedule s)
        {
            var ld = new DateTime(2000, 1, 1, s.Hour, s.Minute, 0);
            var tod = ld.ToString(Localization.ShortTimePattern, Localization.CurrentCulture);

            return Localization.Current.sidebar_standby_at + " " + tod;
        }
    }

    public class StandbySchedule
    {
        public bool Active { get; set; } = false;
        public int Hour { get; set; } = 0;
        public int Minute { get; set; } = 0;

        public int Mode
        {
            get { return Active ? 1 : 0; }
            set { Active = value > 0; }
        }
    }
}
