/*
 * Runs the lights firmware update screen: a hint, an auto-update switch and a list of product
 * rows. A one-second timer refreshes the list while the page is visible. While shown, the page
 * keeps the screen on and puts the acknowledgement receiver into batch-update mode. Both settings
 * are reset when it disappears. Toggling auto update asks for confirmation, stores the preference,
 * stops any broadcast and rebuilds the list.
 */
using Xamarin.Forms;
using System.Timers;
using Xamarin.Essentials;

namespace JaldaLin
{
    public class LightsFirmwareUpdatePage : SelmerelPage
    {
        const string TAG = "LightFirmwareUpdate/LightsFirmwareUpdatePage";

        private readonly LightsFirmwareUpdater _updater;
        readonly SwitchButton _autoSwitch;
        readonly LightProductListView _list;
        readonly ToolbarButton _checkForUpdatesButton;
        readonly Timer _refreshTimer;

        public LightsFirmwareUpdatePage()
            : base(false)
        {
            Logger.Info(TAG);
            
            _updater = CoreService.Current.LightsUpdater;
            
            Title = Localization.Current.sidebar_update_lights;

            var updateHint = new SelmerelLabel
            {
                Text = Localization.Current.lights_update_legacy_talkback,
                TextColor = Color.White
            };
            var autoLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_update_auto,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            _autoSwitch = new SwitchButton
            {
                Margin = new Thickness(0,10), 
                IsToggled = SelmerelPref.AutoUpdate
            };
            _autoSwitch.Toggling += AutoSwitchTogglingHandler;
            // The list gets this page so rows can report events, such as a stopped broadcast, back
            // to it.
            _list = new LightProductListView(this);

            var topLayout = new Grid
            {
                Margin =  new Thickness(10,5),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Star},
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = SelmerelSizes.LightFirmwareCellIconWidth + SelmerelSizes.Spacing},
                    new ColumnDefinition {Width = GridLength.Star}
                }
            };

            topLayout.Children.Add(updateHint, 
                0, //column
                0  //row
            );
            Grid.SetColumnSpan(updateHint, 2);
            topLayout.Children.Add(autoLabel, 0, 1);
            topLayout.Children.Add(_autoSwitch, 1, 1);
            topLayout.Children.Add(_list, 0, 3);
            Grid.SetColumnSpan(_list, 2);

            SetContent(topLayout);

            _checkForUpdatesButton = new ToolbarButton("ic_action_refresh.png")
            {
                WidthRequest = SelmerelSizes.StandardHeight * 1.2f,
                IsLongPressable = true
            };
            // A long press passes newVersion: true to the update check. A normal click uses the
            // default.
            _checkForUpdatesButton.LongPress += ()=> DownloadManager.CheckForUpdatesHandler(_checkForUpdatesButton, newVersion: true);
            _checkForUpdatesButton.Clicked += ()=> DownloadManager.CheckForUpdatesHandler(_checkForUpdatesButton);
            
            AddNavigationBarItem(_checkForUpdatesButton);

            // A System.Timers timer raises Elapsed on a worker thread, which is why the handler
            // moves to the main thread. It runs only between OnAppearing and OnDisappearing.
            _refreshTimer = new Timer(1000);
            _refreshTimer.Elapsed += RefreshTimerElapsedHandler;
        }
        
        public void OnBroadcastStopped()
        {
            Logger.Info(TAG);
            // Brings the switch back in line with the stored preference after it changes
            // elsewhere, such as when stopping a broadcast clears auto update.
            _autoSwitch.IsToggled = SelmerelPref.AutoUpdate;
        }
        
        protected override void OnAppearing()
        {
            Logger.Info(TAG);
            
            base.OnAppearing();
            
            DeviceDisplay.KeepScreenOn = true;
            // The first refresh and the timer start are queued on the main thread, so the list is
            // filled before any timer tick.
            Device.BeginInvokeOnMainThread(()=>
            {
                RefreshList(); 
                _refreshTimer.Start();
            });
            AckReceiver.Current.SetLightsObserverMode(LightsObserverMode.BatchUpdateInProgress);
        }
        
        protected override void OnDisappearing()
        {
            Logger.Info(TAG);
            
            base.OnDisappearing();
            
            // Restores the user's screen keep-alive setting instead of simply turning it off.
            DeviceDisplay.KeepScreenOn = SelmerelPref.ScreenKeepAlive;
            _refreshTimer.Stop();
            AckReceiver.Current.SetLightsObserverMode(LightsObserverMode.Idle);
        }
        
        void RefreshList()
        {
            bool connected = _autoSwitch.IsToggled
                ? false // not detect devices in auto mode since we don't have reboot or firmware install option here
                : BridgeData.Current.IsConnected;
            _list.Refresh(connected);
        }
        
        async void AutoSwitchTogglingHandler(object sender, System.EventArgs e)
        {
            // Reads the switch's current value and, only after confirmation, sets the opposite
            // value itself. A declined prompt leaves both switch and preference unchanged.
            bool toggled = _autoSwitch.IsToggled;
            Logger.Info(TAG, $"toggled:{toggled}");

            // The prompt text depends on the current value: a switch that is on gets the disable
            // wording.
            var confirmationPromptTitle = toggled
                ? Localization.Current.lights_update_disable_autoupdate_headline
                : Localization.Current.lights_update_enable_autoupdate_headline;
            var confirmationPromptMessage = toggled
                ? Localization.Current.lights_update_disable_autoupdate
                : Localization.Current.lights_update_enable_autoupdate;
            
            var confirmation = await SelmerelNavigation.Current.DisplayConfirmationAlert(confirmationPromptTitle, confirmationPromptMessage);
           
            if (!confirmation) return;
            
            SelmerelPref.AutoUpdate = _autoSwitch.IsToggled = !toggled;
            // Any running broadcast is stopped and the list reset, so rows are rebuilt for the new
            // mode instead of keeping actions from the old one.
            _updater.StopBroadcast();
            _list.Reset();
            RefreshList();
        }
        
        void RefreshTimerElapsedHandler(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Moves the refresh onto the main thread, because the list's views may only be changed
            // from the UI thread.
            Device.BeginInvokeOnMainThread(RefreshList);
        }
    }
}
