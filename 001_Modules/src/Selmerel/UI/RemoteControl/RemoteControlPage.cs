/*
 * Builds a page that explains remote control over Wi-Fi, shows the URL from the resolved
 * IRemoteControl service and offers two switches. One stores the auto-start preference; the other
 * starts or stops the service. In developer mode it also adds Tiamat buttons to edit the host,
 * start a session and send. The URL and info text are set in OnAppearing rather than in the
 * constructor, so they are recomputed each time the page is shown. Both switch handlers react to
 * Toggling by writing the inverted state back to the switch themselves and acting on that new
 * state.
 */
using System;

namespace JaldaLin
{
    public class RemoteControlPage : SelmerelPage
    {
        private readonly SelmerelLabel _info;
        
        private readonly SelmerelLabel _url;

        private readonly SwitchButton _autoStartSwitch;
        
        private readonly SwitchButton _activeSwitch;

        private readonly SelmerelButton _tiamatHostButton;
        
        private readonly SelmerelButton _tiamatStartButton;
        
        private readonly SelmerelButton _tiamatSendButton;

        public RemoteControlPage()
        {
            Title = Localization.Current.todo_remote_control;

            var grid = new ElementGrid(20, 2, 5)
            {
                Padding = SelmerelSizes.Spacing
            };

            // Row counter; each AddElementControls call takes the next row, so rows appear in the
            // order of these calls.
            var index = 0;
            
            grid.AddElementControls(index++, new SelmerelLabel {
                Text = "Remote control can be used if JaldaLin device and " +
                       "other computer are in the same Wi-Fi network." });

            grid.AddElementControls(index++, new SelmerelLabel
            {
                HeightRequest = SelmerelSizes.StandardHeight * 1.5,
                Text = "The Wi-Fi network must allow devices to communicate with each other. " +
                       "Please contact your network administrator if you can not access the remote from your browser."
            });

            // Placeholder text; OnAppearing replaces it depending on whether a URL is available.
            _info = new SelmerelLabel {Text = "Please use this URl in your browser to access remote control:"};
            
            grid.AddElementControls(index++, _info);

            _url = new SelmerelLabel
            {
                FontAttributes = Xamarin.Forms.FontAttributes.Bold, 
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center
            };
            
            grid.AddElementControls(index++, _url);
            
            grid.AddElementControls(index++, new SelmerelLabel { Text = "In order to use RemoteControl JaldaLin must be active (in foreground)." });
            
            // autostart
            grid.AddElementControls(
                index++, new DoubleLabel { Title = Localization.Current.todo_auto_start },
                _autoStartSwitch = new SwitchButton { IsToggled = SelmerelPref.remotecontrol_autostart }
            );

            _autoStartSwitch.Toggling += AutoStartSwitchTogglingHandler;
            
            // active
            grid.AddElementControls(
                index++, new DoubleLabel { Title = Localization.Current.todo_active },
                _activeSwitch = new SwitchButton
                {
                    IsToggled = SelmerelContainer.Current.Resolve<IRemoteControl>().IsStarted
                }
            );

            _activeSwitch.Toggling += ActiveSwitchTogglingHandler;
            
            // Outside developer mode the three Tiamat buttons stay null, which is why Refresh
            // returns early when the host button is missing.
            if (SystemInfo.Current.DeveloperMode)
            {
                // tiamat
                grid.AddElementControls(index++, new SeparatorView(LocalizationTodo.TODO("TIAMAT")));
            
                // host
                _tiamatHostButton = new SelmerelButton();
            
                _tiamatHostButton.Clicked += async (a, b) =>
                {
                    var result = await SelmerelNavigation.Current.DisplayPromptAsync(
                        Localization.Current.general_jaldalin,
                        "Tiamat host (like 127.0.0.1:5000)",
                        SelmerelPref.tiamat_host);
                    
                    // A null or empty answer leaves the stored host unchanged and skips the
                    // refresh.
                    if (!string.IsNullOrEmpty(result))
                    {
                        SelmerelPref.tiamat_host = result;
                        // Rewrites the host button text from TiamatCommon.GetUrl() so that it
                        // reflects the value just saved.
                        Refresh();
                    }
                };

                _tiamatStartButton = new SelmerelButton
                {
                    Text = "Start1"
                };
            
                // start session
                _tiamatStartButton.Clicked += async (a, b) =>
                {
                    SelmerelContainer.Current.Resolve<ITiamatService>().SessionStart();
                    await SelmerelNavigation.Current.DisplayAlert("Started");
                };

                // send
                _tiamatSendButton = new SelmerelButton
                {
                    Text = "Send"
                };
            
                _tiamatSendButton.Clicked += (a, b) =>
                { 
                    SelmerelContainer.Current.Resolve<ITiamatService>().SessionSend();
                };
            
                grid
                    .AddElementControls(index++, new DoubleLabel { Title = "Host" }, _tiamatHostButton)
                    .AddElementControls(index++, new DoubleLabel(), _tiamatStartButton)
                    .AddElementControls(index, new DoubleLabel(), _tiamatSendButton);
            }
            
            SetScrollContent(grid);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A null URL is treated as not connected to Wi-Fi: the URL label is emptied and the
            // info label shows the connect message.
            var url = SelmerelContainer.Current.Resolve<IRemoteControl>().GetUrl();

            _url.Text = url ?? "";

            _info.Text = url != null 
                ? "Please use this URl in your browser to access remote control:" 
                : "It looks like that your device is not connected to a WI-FI network. " +
                  "In order to use Remote control please connect to WI-FI network";
            
            Refresh();
        }

        private void Refresh()
        {
            // Null unless the developer-mode section was built.
            if (_tiamatHostButton == null) return;
            // Shows "- - -" when no Tiamat URL can be built.
            _tiamatHostButton.Text = TiamatCommon.GetUrl() ?? "- - -";
        }

        /// <summary>
        /// Inverts the switch and stores the new state in the preference in one chained assignment,
        /// so the two never differ.
        /// </summary>
        private void AutoStartSwitchTogglingHandler(object sender, EventArgs e)
        {
            var b = _autoStartSwitch.IsToggled;
            SelmerelPref.remotecontrol_autostart = _autoStartSwitch.IsToggled = !b;
        }
        
        private void ActiveSwitchTogglingHandler(object sender, EventArgs e)
        {
            var b = _activeSwitch.IsToggled;
            _activeSwitch.IsToggled = !b;
            
            // Reads the state just written, so the service is started only when the switch ends up
            // on and stopped only when it ends up off.
            if (_activeSwitch.IsToggled)
            {
                SelmerelContainer.Current.Resolve<IRemoteControl>().Start();
            }
            else
            {
                SelmerelContainer.Current.Resolve<IRemoteControl>().Stop();
            }
        }
    }
}
