using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Sidebar: sets the fan mode (param 27) of all lights.
    /// </summary>
    public class SidebarFresnelFanModeView : SidebarVerticalStackLayout, ISidebarView
    {
        private const string TAG = "SidebarFresnelFanModeView";

        public SidebarFresnelFanModeView()
        {
            Padding = new Thickness(0, SelmerelSizes.Spacing);

            AddButton("OFF", fan_ctrl_mode_e.FAN_CTRL_MODE_OFF);
            AddButton("AUTO", fan_ctrl_mode_e.FAN_CTRL_MODE_AUTO);
            AddButton("SLOW", fan_ctrl_mode_e.FAN_CTRL_MODE_SLOW);
            AddButton("MID", fan_ctrl_mode_e.FAN_CTRL_MODE_MID);
            AddButton("FAST", fan_ctrl_mode_e.FAN_CTRL_MODE_FAST);
        }

        private void AddButton(string text, fan_ctrl_mode_e mode)
        {
            Children.Add(new SidebarButton
            {
                Text = LocalizationTodo.TODO(text),
                Command = new Command(() => FanModeHandler(mode))
            });
        }

        private void FanModeHandler(fan_ctrl_mode_e mode)
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            Logger.Info(TAG, $"fan mode {mode}");
            LightCommandSender.SendFanModeToAll(mode);
        }

        public void Refresh()
        {
            IsEnabled = SystemInfo.Current.IsOnline;
        }
    }
}
