using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Sidebar: puts all lights into standby now, or sets the bridge's standby on/off times.
    /// </summary>
    public class SidebarEnterStandbyView : SidebarVerticalStackLayout, ISidebarView
    {
        private const string TAG = "SidebarEnterStandbyView";

        private readonly ScheduleRow _standbyOn;
        private readonly ScheduleRow _standbyOff;

        public SidebarEnterStandbyView()
        {
            Padding = new Thickness(0, SelmerelSizes.Spacing);

            Children.Add(new SidebarButton
            {
                Text = Localization.Current.sidebar_standby_now,
                Command = new Command(() => PowerHandler(true))
            });
            Children.Add(new SidebarButton
            {
                Text = Localization.Current.sidebar_leave_standby,
                Command = new Command(() => PowerHandler(false))
            });

            _standbyOn = new ScheduleRow(this, UTC_ALARM_STANDBY.ON, Localization.Current.sidebar_standby_title_on);
            _standbyOff = new ScheduleRow(this, UTC_ALARM_STANDBY.OFF, Localization.Current.sidebar_standby_title_off);

            Children.Add(new SidebarDescriptionLabel { Text = Localization.Current.sidebar_standby_description });

            Refresh();
        }

        private void PowerHandler(bool standby)
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            if (standby)
                PowerSchemeSender.SetPowerDown();
            else
                PowerSchemeSender.SetPowerUp();
        }

        public void Refresh()
        {
            _standbyOn.Refresh();
            _standbyOff.Refresh();
        }

        /// <summary>
        /// The saved schedule of one standby alarm (standby_on_* or standby_off_* preferences).
        /// </summary>
        public static StandbySchedule GetSchedule(UTC_ALARM_STANDBY type)
        {
            var prefix = type == UTC_ALARM_STANDBY.ON ? "standby_on" : "standby_off";
            var pref = SelmerelContainer.Current.Resolve<IPrefService>();
            return new StandbySchedule
            {
                Mode = pref.Get($"{prefix}_mode", 0),
                Hour = pref.Get($"{prefix}_hour", 20),
                Minute = pref.Get($"{prefix}_minute", 0)
            };
        }

        /// <summary>
        /// Saves the schedule and sends it to the bridge.
        /// </summary>
        public static void SetSchedule(UTC_ALARM_STANDBY type, StandbySchedule schedule)
        {
            var prefix = type == UTC_ALARM_STANDBY.ON ? "standby_on" : "standby_off";
            var pref = SelmerelContainer.Current.Resolve<IPrefService>();
            pref.Set($"{prefix}_mode", schedule.Mode);
            pref.Set($"{prefix}_hour", schedule.Hour);
            pref.Set($"{prefix}_minute", schedule.Minute);
            Logger.Info(TAG, $"{type} active:{schedule.Active} {schedule.Hour}:{schedule.Minute}");
            PowerSchemeSender.SendStandbySchedule(type, schedule);
        }

        private class ScheduleRow
        {
            private readonly UTC_ALARM_STANDBY _type;
            private readonly SelmerelSwitch _active;
            private readonly SelmerelIntegerEntry _hour;
            private readonly SelmerelIntegerEntry _minute;

            public ScheduleRow(SidebarEnterStandbyView parent, UTC_ALARM_STANDBY type, string text)
            {
                _type = type;
                _active = new SelmerelSwitch();
                _hour = new SelmerelIntegerEntry(0, 23);
                _minute = new SelmerelIntegerEntry(0, 59);

                var grid = new Grid { ColumnSpacing = SelmerelSizes.Spacing };
                grid.Children.Add(new SidebarDescriptionLabel { Text = text }, 0, 0);
                grid.Children.Add(_active, 1, 0);
                grid.Children.Add(_hour, 2, 0);
                grid.Children.Add(_minute, 3, 0);
                parent.Children.Add(grid);
                parent.Children.Add(new SidebarButton
                {
                    Text = Localization.Current.general_save,
                    Command = new Command(SaveHandler)
                });
            }

            private void SaveHandler()
            {
                if (AppModeHelper.CheckForOfflineMode()) return;

                SetSchedule(_type, new StandbySchedule
                {
                    Active = _active.IsToggled,
                    Hour = _hour.Value ?? 0,
                    Minute = _minute.Value ?? 0
                });
            }

            public void Refresh()
            {
                var schedule = GetSchedule(_type);
                _active.IsToggled = schedule.Active;
                _hour.Value = schedule.Hour;
                _minute.Value = schedule.Minute;
            }
        }
    }
}
