/*
 * Shows a popup for one bridge, with a header view of the bridge and three tabs (manage, WiFi
 * settings, node settings) picked through a radio group. The radio group's value decides which tab
 * the container shows, and changing it shows that tab and starts an immediate refresh. While the
 * popup is visible, a timer fires every 3000 ms and bridge state changes also restart it; each
 * tick posts a refresh to the main thread. The refresh hides the WiFi and node tabs unless the
 * bridge can do WiFi and is in the Build state, falling back to the manage tab. Done closes with
 * an Ok result, and the developer-only legacy button closes with a Custom result.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BridgeContextPopup2 : BasePopup, INavigationBridgeElement
    {
        private const string TAG = "Connection/BridgeContextPopup2";


        private readonly Bridge
            _bridge;

        private Timer
            _refreshTimer;

        private CancellationTokenSource
            _cts;

        private readonly TextRadioButton
            _wifiButton,
            _nodeButton,
            _manageButton;

        private readonly RadioGroup<int, IRadioButton>
            _tabRadioGroup;

        private readonly BridgeContextPopupTabContainer
            _tabs;


        public BridgeContextPopup2(Bridge bridge)
        {
            Logger.Info(TAG);

            _bridge = bridge;

            // Created with only a callback, so it does not fire until StartRefreshTimer gives it a
            // due time.
            _refreshTimer = new Timer(RefreshTimerHandler);
            CreateHeader();

            _manageButton = new TextRadioButton
            {
                Text = "Manage"
            };
            _wifiButton = new TextRadioButton
            {
                Text = "WiFi settings"
            };
            _nodeButton = new TextRadioButton
            {
                Text = "Node settings"
            };

            // Keys are tab indexes and must match the indexes
            // BridgeContextPopupTabContainer.CreateTab accepts: 0 manage, 1 WiFi, 2 node.
            _tabRadioGroup = new RadioGroup<int, IRadioButton>
            {
                Buttons = new()
                {
                    {0, _manageButton},
                    {1, _wifiButton},
                    {2, _nodeButton}
                }
            };

            var buttonGrid = new Grid
            {
                ColumnDefinitions = new()
                {
                    new()
                    {
                        Width = GridLength.Star
                    },
                    new()
                    {
                        Width = GridLength.Star
                    },
                    new()
                    {
                        Width = GridLength.Star
                    }
                },
                ColumnSpacing = SelmerelSizes.Spacing,
                Children =
                {
                    {_manageButton, 0, 0},
                    {_wifiButton, 1, 0},
                    {_nodeButton, 2, 0}
                }
            };

            var grid = new Grid
            {
                RowDefinitions = new()
                {
                    new()
                    {
                        Height = GridLength.Auto
                    },
                    new()
                    {
                        Height = GridLength.Star
                    }
                },
                Children =
                {
                    {buttonGrid, 0, 0},
                    {_tabs = new(this, _bridge), 0, 1}
                }
            };

            // Runs before the ValueChanged handler is attached, so this first selection does not
            // go through the handler's refresh.
            ShowTab(0);

            _tabRadioGroup.ValueChanged += TabRadioGroupValueChangedHandler;

            Content = grid;

            AddButton(Localization.Current.general_done, DoneHandler);
            if (SystemInfo.Current.DeveloperMode)
            {
                AddButton("DEV: legacy menu", (a, b) => LegacyHandler());
            }
        }


        private void ShowTab(int index)
        {
            _tabRadioGroup.Value = index;
            // Passes the group's value back rather than index, so the shown tab follows whatever
            // the group holds.
            _tabs.ShowTab(_tabRadioGroup.Value);
        }

        private void CreateHeader()
        {
            Title = BridgeName.GetDisplayTitle(_bridge.Name);

            var bridgeViewModel = new BridgeViewModel(_bridge);
            var bridgeView = new BridgeView(header: true)
            {
                BindingContext = bridgeViewModel
            };

            // Replaces the base popup's first child with the bridge view, so the base must already
            // have a child at index 0.
            Children.RemoveAt(0);
            Children.Insert(0, bridgeView);
        }

        private void TabRadioGroupValueChangedHandler(object sender, ValueChangedEventArgsT<int> e)
        {
            Logger.Info(TAG);

            var newValue = e.NewValue;

            _tabs.ShowTab(newValue);
            // A due time of 0 refreshes the newly shown tab at once, and then every 3000 ms.
            StartRefreshTimer(0);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed here and removed in OnDisappearing, so state events only reach the popup
            // while it is visible.
            _bridge.Changed += BridgeRuntimeChangedHandler;
            _cts = new();
            StartRefreshTimer(0);
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            _bridge.Changed -= BridgeRuntimeChangedHandler;
            StopRefreshTimer();
            _cts?.Cancel();
            _cts?.Dispose();
            _refreshTimer?.Dispose();
            _refreshTimer = null;
        }

        /// <summary>
        /// The first callback comes after dueTime ms, then every 3000 ms; the null check skips the
        /// call once the timer has been disposed and cleared.
        /// </summary>
        private void StartRefreshTimer(int dueTime)
            => _refreshTimer?.Change(dueTime, period: 3000);

        /// <summary>
        /// -1 for both due time and period stops the timer from firing.
        /// </summary>
        private void StopRefreshTimer()
            => _refreshTimer?.Change(-1, -1);

        /// <summary>
        /// Timer callbacks run on a thread-pool thread, so the refresh is posted to the main thread
        /// where views may be changed.
        /// </summary>
        private void RefreshTimerHandler(object state)
            => Device.BeginInvokeOnMainThread(Refresh);

        private void Refresh()
        {
            Logger.Info(TAG);

            var build = _bridge.Runtime.State == BridgeState.Build;
            // Example: a bridge that can do WiFi but is not in the Build state gives disableWifi
            // true, so a selected WiFi or node tab is switched back to manage and both buttons are
            // hidden.
            var disableWifi = !_bridge.CanWifi() || !build;

            if (disableWifi && _tabRadioGroup.Value != 0)
            {
                ShowTab(0);
            }

            _wifiButton.IsVisible = !disableWifi;
            _nodeButton.IsVisible = !disableWifi;

            // Only BridgeContextTab has Refresh; for any other tab the method breaks into an
            // attached debugger and returns without refreshing.
            if (_tabs.CurrentTab is not BridgeContextTab tab)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            tab.Refresh();
        }

        private void DoneHandler(object sender, EventArgs e)
        {
            // The result is set before Close so it is in place when the popup closes.
            PopupResult = PopupResult.Ok;
            Close();
        }

        public void LegacyHandler()
        {
            // Also reached from the legacy views inside tabs through
            // BridgeContextTab.LegacyHandler.
            PopupResult = PopupResult.Custom;
            Close();
        }

        private void BridgeRuntimeChangedHandler(BridgeChange change)
        {
            Logger.Info(TAG, $"{nameof(change)}:{change}");

            // Refresh depends on the runtime state, so only state changes trigger it; other
            // changes are only logged.
            if (change == BridgeChange.State)
            {
                StartRefreshTimer(0);
            }
        }

        void INavigationBridgeElement.OnMessage()
        {
            Logger.Info(TAG);
        }
    }
}
