/*
 * Shows the user's stored bridges and finds new ones by scanning. The add button opens
 * AddBridgePage, which calls back AddBridge with the chosen scan flags. Those flags lead either to
 * a manual Wi-Fi host prompt or to PrepareAndStartScan, which drops flags the device cannot serve
 * right now and hands the rest to StartScan. Scan results come back through
 * ScannerDiscoveredHandler on the main thread. Each result either updates a stored bridge or joins
 * the discovered list, which a throttler keeps roughly ordered by signal strength. The static
 * _scanCts marks a running scan and is what Refresh, StopScan and OnDisappearing read.
 */
using Selmerel.Connection;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using System.Linq;
using System.Collections.ObjectModel;

namespace JaldaLin
{
    public class ManageBridgesPage : SelmerelPage, INavigationBridgeElement
    {
        /// <summary>
        /// Passed as the tag to every log call in this class.
        /// </summary>
        private const string TAG = "Connection/ManageBridgesPage";

        /// <summary>
        /// Set by the first OnAppearing so the add page opens by itself at most once per page
        /// instance.
        /// </summary>
        private bool _appeared = false;
        private readonly SeparatorView _myHeader;
        private readonly BridgeCollectionView _myBridgesView;
        private readonly SeparatorView _discoveredHeader;
        private readonly SelmerelLabel _scanningLabel;
        private readonly ActivityIndicator _scanningIndicator;
        private readonly BridgeCollectionView _discoveredBridgesView;
        /// <summary>
        /// Static, yet every constructor replaces it with a fresh collection, so all instances
        /// share the one built last.
        /// </summary>
        private static BridgeCollection _discoveredBridges;
        /// <summary>
        /// Non-null exactly while StartScan runs: it is created at the start and cleared in
        /// StartScan's finally block. It is static so the static message handler and StopScan can
        /// cancel the scan.
        /// </summary>
        private static CancellationTokenSource _scanCts = null;
        private readonly BridgeSortThrottler _throttler;
        /// <summary>
        /// Stored by PrepareAndStartScan. SetAvailableOn marks a bridge available on Wi-Fi only
        /// when this holds a non-empty value.
        /// </summary>
        private string _currentSsid;

        private static Boolean IsScanning()
        {
            return _scanCts != null;
        }

        public ManageBridgesPage()
        {
            Logger.Info(TAG);

            _throttler = new BridgeSortThrottler();
            _discoveredBridges = new BridgeCollection();

            Title = Localization.Current.sidebar_manage_btbs;

            var addButton = new ToolbarButton("toolbar_ic_action_new.png");
            // The button itself is passed as sender. OnAppearing calls the same handler with a
            // null sender.
            addButton.Clicked += () => AddClickedHandler(addButton, EventArgs.Empty);
            AddNavigationBarItem(addButton);

            _myHeader = new SeparatorView(Localization.Current.todo_my_bridges ?? "");
            _myBridgesView = new BridgeCollectionView();
            _scanningLabel = new SelmerelLabel() {Text = Localization.Current.sidebar_searching_bridges};
            _scanningIndicator = new ActivityIndicator() {Color = SelmerelColors.WhiteTextColor};

            // Hidden until the first discovery arrives; ScannerDiscoveredHandlerImpl and OnMessage
            // switch both back on.
            _discoveredHeader = new SeparatorView(Localization.Current.todo_other_bridges ?? "") {IsVisible = false};
            _discoveredBridgesView = new BridgeCollectionView() {IsVisible = false};

            var layout = new StackLayout()
            {
                Padding = new Thickness(20, 10),
                Children =
                {
                    _myHeader,
                    _myBridgesView,
                    _scanningLabel,
                    _scanningIndicator,
                    _discoveredHeader,
                    _discoveredBridgesView
                }
            };

            SetScrollContent(layout);

            BindableLayout.SetItemsSource(_discoveredBridgesView, _discoveredBridges.Bridges);
            // The my-bridges list is bound directly to the storage collection. The handler
            // subscribed next keeps that list hidden whenever storage is empty.
            BindableLayout.SetItemsSource(_myBridgesView, ((BridgeCollection) BridgeService.Current.MyStorage).Bridges);

            ((BridgeCollection) BridgeService.Current.MyStorage).Bridges.CollectionChanged +=
                MyBridgesOnCollectionChanged;
        }

        /// <summary>
        /// Registers for BridgeAction messages on every appearance; any such message stops a
        /// running scan. After Refresh, the first appearance with no stored bridges opens the add
        /// page.
        /// </summary>
        protected override async void OnAppearing()
        {
            Logger.Info(TAG);

            base.OnAppearing();

            SelmerelMessaging.Current.Register<BridgeAction>(this, MessagingCenter_BridgeAction_Handler);

            Refresh();

            if (_appeared)
            {
                return;
            }

            _appeared = true;

            // Refresh has just set this from whether BridgeService holds any bridges.
            if (_myHeader.IsVisible)
            {
                // we have our bridges
            }
            else
            {
                // Short wait before pushing the add page on top of this one.
                await Task.Delay(300);
                AddClickedHandler(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Leaving the page cancels any scan, stops listening for bridge actions, and resets scan
        /// flags that this page's scans set on stored bridges.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var scanning = IsScanning();
            Logger.Info(TAG, $"scanning:{scanning}");

            if (scanning)
            {
                StopScan();
            }

            SelmerelMessaging.Current.Unregister<BridgeAction>(this);

            ClearScanFlags();
        }

        /// <summary>
        /// Zeroes the runtime scan flags of every stored bridge. ScannerDiscoveredHandlerImpl only
        /// ever ORs bits into them.
        /// </summary>
        private void ClearScanFlags()
        {
            foreach (var bridgeViewModel in BridgeService.Current.GetBridges())
            {
                bridgeViewModel.Runtime.ScanFlags = 0;
            }
        }


        /// <summary>
        /// Syncs the header and the scanning indicators with current state. It is called before,
        /// during and after a scan so the spinner follows _scanCts.
        /// </summary>
        private void Refresh()
        {
            Logger.Info(TAG);

            var anyBridges = BridgeService.Current.GetBridges().Any();

            var scanning = IsScanning();

            _myHeader.IsVisible = anyBridges;
            _scanningLabel.IsVisible = scanning;
            _scanningIndicator.IsVisible = scanning;
            _scanningIndicator.IsRunning = scanning;
        }

        private void MyBridgesOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _myBridgesView.IsVisible = ((BridgeCollection) BridgeService.Current.MyStorage).Bridges.Any();
        }

        /// <summary>
        /// Static so it needs no page instance. The action value is only logged; any action stops
        /// the scan.
        /// </summary>
        private static void MessagingCenter_BridgeAction_Handler(Object s, BridgeAction action)
        {
            Logger.Info(TAG, $"action:{action}");
            StopScan();
        }

        private void AddClickedHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);

            var addBridgePage = new AddBridgePage(AddBridge);

            SelmerelNavigation.Current.PushAsync(addBridgePage);
        }

        /// <summary>
        /// Callback from AddBridgePage. WifiDirect wins over every other bit: Bluetooth|WifiDirect
        /// gives a manual host entry and no scan. Any other non-zero set goes to the scan path, and
        /// zero breaks into an attached debugger.
        /// </summary>
        private void AddBridge(BridgeScanFlags flags)
        {
            Logger.Info(TAG, $"flags:{flags}");

            // With bridge simulation on, UDP is added so simulated bridges are scanned for along
            // with the requested transports.
            if (AppFeatures.Dev.SimulateBridge)
            {
                flags |= BridgeScanFlags.UDP;
            }

            if (flags.HasFlag(BridgeScanFlags.WifiDirect))
            {
                AddDirectNetworkBridge();
            }
            else if (flags != 0)
            {
                PrepareAndStartScan(flags);
            }
            else
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        private void AppControllerServiceOnChanged()
        {
        }

        /// <summary>
        /// Asks for a host name or IP, with a prefilled default. Anything but Ok leaves storage
        /// untouched. The entered text is passed to AddWifiBridge.
        /// </summary>
        private async void AddDirectNetworkBridge()
        {
            var popup = new TextEntryPopup(required: true, selectTextOnFocus: true)
            {
                Title = "WIFI hostname/IP",
                Text = "192.168.1.131",
            };

            var result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.Ok)
            {
                return;
            }

            var name = popup.Text;
            BridgeService.Current.AddWifiBridge(name);

            Refresh();
        }


        /// <summary>
        /// Narrows the flags to what the device can serve right now, then starts the scan. Results
        /// of the previous scan are cleared and hidden first.
        /// </summary>
        private async void PrepareAndStartScan(BridgeScanFlags flags)
        {
            Logger.Info(TAG, $"flags:{flags}");

            _discoveredBridges.Bridges.Clear();
            _discoveredHeader.IsVisible = _discoveredBridgesView.IsVisible = false;

            // If location is off and the user agrees, device settings open and the scan is
            // abandoned. If the user declines, the scan goes on. Errors from the native service
            // are only logged.
            if (flags.HasFlag(BridgeScanFlags.Bluetooth))
            {
                try
                {
                    var nativeService = SelmerelContainer.Current.Resolve<INativeService>();
                    var locationEnabled = nativeService.IsLocationEnabled();
                    Logger.Info(TAG, $"locationEnabled:{locationEnabled}");

                    if (!locationEnabled)
                    {
                        var result =
                            await SelmerelNavigation.Current.DisplayConfirmationAlert(LocalizationTodo
                                .location_switched_off_on_this_device);
                        if (result)
                        {
                            nativeService.OpenDeviceSettingsLocation();
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(TAG, ex);
                }


                var bluetoothStatus = await BridgeService.Current.CheckBluetoothStatus(true);
                Logger.Info(TAG, $"bluetoothStatus:{bluetoothStatus}");

                // When Bluetooth is unavailable, a request that also has WifiPair continues
                // without Bluetooth; Bluetooth|WifiPair becomes WifiPair. Without WifiPair the
                // method returns with no message.
                if (bluetoothStatus)
                {
                    // ok
                }
                else if (flags.HasFlag(BridgeScanFlags.WifiPair))
                {
                    // ignore and continue
                    flags &= ~BridgeScanFlags.Bluetooth;
                }
                else
                {
                    return;
                }
            }

            // An empty network name removes WifiNetwork but is still stored, so SetAvailableOn
            // will not mark Wi-Fi availability.
            if (flags.HasFlag(BridgeScanFlags.WifiNetwork))
            {
                try
                {
                    var ssid = await WifiNativeTools.GetCurrentNetwork();
                    if (String.IsNullOrEmpty(ssid))
                    {
                        flags &= ~BridgeScanFlags.WifiNetwork;
                    }

                    _currentSsid = ssid;
                }
                catch (Exception ex)
                {
                    // A failed lookup also removes WifiNetwork and shows a hint about location
                    // services.
                    Logger.Error(TAG, ex.Message);
                    flags &= ~BridgeScanFlags.WifiNetwork;
                    await SelmerelNavigation.Current.DisplayAlert(
                        LocalizationTodo.TODO(
                            "Ensure that Location Services are enabled on your device."));
                }
            }

            // Every requested transport has been removed, so no scan starts; iOS users also get
            // the location hint.
            if (flags == 0)
            {
                var message =
                    LocalizationTodo.TODO(
                        "Please make sure that the Wi-Fi function or Bluetooth function is turned on on your device.");

                if (SystemInfo.Current.IsIOS)
                {
                    message += LocalizationTodo.TODO(" Ensure that Location Services are enabled on your device.");
                }

                await SelmerelNavigation.Current.DisplayAlert(message);
                return;
            }

            // The returned task is not awaited. StartScan catches its own exceptions and resets
            // state in its finally block.
            StartScan(flags);
        }

        /// <summary>
        /// Creates scanners for the flags and collects any pairing code. It waits for the scanners
        /// to become available, runs them for a fixed window, then stops them. Every exit,
        /// including early returns and cancellation, passes through the finally block.
        /// </summary>
        private async Task StartScan(BridgeScanFlags flags)
        {
            Logger.Info(TAG, $"flags:{flags}");

            try
            {
                if (_scanCts != null)
                {
                    System.Diagnostics.Debugger.Break();
                }

                _scanCts = new CancellationTokenSource();


                BridgeService.Current.SetOffline(true);

                var factory = SelmerelContainer.Current.Resolve<IConnectionFactory>();
                // Materialized once so the availability poll, start and stop all use the same
                // scanner instances.
                var scanners = factory.CreateBridgeScanners(flags).ToList();

                var scannerWithPassword = false;

                foreach (var scanner in scanners)
                {
                    if (scanner is IBridgeScannerWithPasswordParameter scannerWithPasswordParameter)
                    {
                        scannerWithPassword = true;

                        {
                            // In developer mode an integer serial is zero-padded to eight digits:
                            // "1234" becomes "00001234". Non-numeric input leaves the serial
                            // unset.
                            if (SystemInfo.Current.DeveloperMode)
                            {
                                var boxSerialNumberText =
                                    await SelmerelNavigation.Current.DisplayPromptAsync("Box serial number", "provide a serial number");

                                if (int.TryParse(boxSerialNumberText, out var boxSerialNumberInt))
                                {
                                    var boxSerialNumber = $"{boxSerialNumberInt:00000000}";
                                    scannerWithPasswordParameter.SetDebugSerial(boxSerialNumber);
                                }
                            }
                        }

                        var boxSerialNumberPairingCode = await BridgeTools.DisplaySelmerelBoxAppPairingPinPrompt();

                        // A cancelled or empty PIN ends the whole scan; finally still clears
                        // _scanCts.
                        if (string.IsNullOrEmpty(boxSerialNumberPairingCode))
                        {
                            return;
                        }

                        // The PIN gets a "00" prefix: "123456" becomes "00123456". It is logged
                        // masked.
                        var password = "00" + boxSerialNumberPairingCode;

                        Logger.Info(TAG, "password:***");
                        scannerWithPasswordParameter.SetPassword(password);
                    }
                }


                Refresh();

                // Waiting until some scanner is available

                for (int i = 0; i < 10; i++)
                {
                    var notAvailable = scanners.Any(s => !s.IsAvailable());
                    Logger.Info(TAG, $"notAvailable:{notAvailable}, i:{i}");

                    if (!notAvailable)
                    {
                        break;
                    }

                    await Task.Delay(1000, _scanCts.Token);
                }


                // A scanner that is already running makes this call back out without starting
                // anything.
                var anyScanning = scanners.Any(s => s.IsScanning());
                Logger.Info(TAG, $"flags:{flags}, scanning:{anyScanning}");

                if (anyScanning)
                {
                    System.Diagnostics.Debugger.Break();
                    return;
                }

                // An exception from one scanner stops the rest from starting. It is logged, and
                // the scan window still runs.
                try
                {
                    foreach (var scanner in scanners)
                    {
                        scanner.StartScan(ScannerDiscoveredHandler);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn(TAG, ex);
                }

                Refresh();

                try
                {
                    // The window is 30 s when a password scanner is involved and 10 s otherwise.
                    // Cancellation is caught here so the scanners below are still stopped.
                    await Task.Delay(scannerWithPassword ? 30000 : 10000, _scanCts.Token);
                }
                catch (Exception ex)
                {
                    Logger.Warn(TAG, ex);
                }

                foreach (var scanner in scanners)
                {
                    scanner.StopScan();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(TAG, ex);
            }
            finally
            {
                // Clearing the token source marks the scan as finished for IsScanning and the next
                // StartScan.
                _scanCts = null;

                Refresh();
            }
        }

        /// <summary>
        /// Only cancels and then waits a second. _scanCts is cleared by StartScan's finally block,
        /// not here.
        /// </summary>
        private static async Task StopScan()
        {
            Logger.Info(TAG);

            if (_scanCts == null)
            {
                return;
            }

            _scanCts.Cancel();

            await Task.Delay(1000);
        }

        /// <summary>
        /// Scanners may report from any thread; the handling touches bound collections and views,
        /// so it runs on the main thread.
        /// </summary>
        private void ScannerDiscoveredHandler(BridgeScan scan)
        {
            Device.BeginInvokeOnMainThread(() => { ScannerDiscoveredHandlerImpl(scan); });
        }

        /// <summary>
        /// Merges a scan result in one of three ways: update a stored bridge, update an already
        /// discovered bridge, or add a new discovered one. Matching is done by name.
        /// </summary>
        private void ScannerDiscoveredHandlerImpl(BridgeScan scan)
        {
            Logger.Info(TAG, $"scan:{scan}");

            var scanFlags = scan.Flags;

            var vm = BridgeService.Current.GetBridgeByName(scan.Name);
            if (vm != null)
            {
                // Flags accumulate across transports. A stored bridge found over Bluetooth and UDP
                // ends up with both bits.
                vm.Runtime.ScanFlags |= scanFlags;

                // The address is copied only when the result carries exactly the Bluetooth flag;
                // Bluetooth|UDP does not match.
                if (!vm.CanBluetooth && scanFlags == BridgeScanFlags.Bluetooth)
                {
                    // update bluetooth address - required for updating
                    vm.Bridge.BluetoothAddress = scan.Id;
                }

                return;
            }

            var discoveredBridge = _discoveredBridges.GetByName(scan.Name);

            if (discoveredBridge != null)
            {
                discoveredBridge.Runtime.ScanFlags |= scan.Flags;
                // RSSI is refreshed only from results that carry Bluetooth; other transports keep
                // the last value.
                if (scan.Flags.HasFlag(BridgeScanFlags.Bluetooth))
                {
                    discoveredBridge.Runtime.Rssi = scan.Rssi;
                }

                SetAvailableOn(discoveredBridge, scanFlags);

                SortBridges();
                return;
            }

            // The scan Id becomes the Bluetooth address for Bluetooth results, or the network
            // address for WifiDirect ones. Other transports set neither.
            var bridgeModel = new Bridge(scan.Id, scan.Name, scan.Flags, scan.Rssi);

            if (scan.Flags.HasFlag(BridgeScanFlags.Bluetooth))
            {
                bridgeModel.BluetoothAddress = scan.Id;
            }
            else if (scan.Flags.HasFlag(BridgeScanFlags.WifiDirect))
            {
                bridgeModel.NetworkAddress = scan.Id;
            }

            bridgeModel.Runtime.State |= BridgeState.Discovered;

            discoveredBridge = new BridgeViewModel(bridgeModel);

            SetAvailableOn(discoveredBridge, scanFlags);

            _discoveredBridges.Bridges.Add(discoveredBridge);

            // The first discovery reveals the discovered section.
            _discoveredHeader.IsVisible = _discoveredBridgesView.IsVisible = true;
            SortBridges();
        }

        /// <summary>
        /// Sorting goes through the throttler rather than running once per result.
        /// </summary>
        private void SortBridges()
        {
            _throttler.Send(_discoveredBridges.Bridges);
        }

        /// <summary>
        /// Bluetooth and access-point availability are only ever switched on here. Wi-Fi
        /// availability can be set false when no network name was recorded.
        /// </summary>
        private void SetAvailableOn(BridgeViewModel vm, BridgeScanFlags flags)
        {
            if (flags.HasFlag(BridgeScanFlags.Bluetooth) && vm.CanBluetooth)
            {
                vm.AvailableOnBT = true;
            }

            if (flags.HasFlag(BridgeScanFlags.WifiNetwork) && vm.CanWifi)
            {
                vm.AvailableOnWifi = !string.IsNullOrEmpty(_currentSsid);
            }

            if (flags.HasFlag(BridgeScanFlags.WifiAccessPoint) && vm.CanWifi)
            {
                vm.AvailableOnAP = true;
            }
        }

        /// <summary>
        /// Send records the newest collection and queues a send through GenericThrottler, built
        /// with 2000. OnSend then reorders that collection on the main thread.
        /// </summary>
        class BridgeSortThrottler : GenericThrottler
        {
            private ObservableCollection<BridgeViewModel> _bridges;

            public BridgeSortThrottler()
                : base(2000)
            {
            }

            public void Send(ObservableCollection<BridgeViewModel> bridges)
            {
                _bridges = bridges;
                QueueSend();
            }

            /// <summary>
            /// One bubble pass over a snapshot. Each bridge moves down one slot when the next has a
            /// stronger adjusted RSSI, so the list orders fully only over repeated sends. For [-90,
            /// -60, -70] a pass gives [-60, -90, -70]. Equal values keep their order because the
            /// test is strict.
            /// </summary>
            protected override void OnSend()
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var bridgeVm in _bridges.ToList())
                    {
                        var index = _bridges.IndexOf(bridgeVm);
                        var nextVm = _bridges.ElementAtOrDefault(index + 1);

                        if (nextVm == null)
                        {
                            continue;
                        }

                        var rssi = bridgeVm.Runtime.Rssi;
                        var nextRssi = nextVm.Runtime.Rssi;

                        rssi = PrepareRssi(rssi);
                        nextRssi = PrepareRssi(nextRssi);

                        if (rssi < nextRssi)
                        {
                            _bridges.Move(index, index + 1);
                        }
                    }
                });
            }

            /// <summary>
            /// 0 is ranked as -80, and a real -80 is lifted to -79, so a measured -80 sorts ahead
            /// of a 0 reading.
            /// </summary>
            private short PrepareRssi(short rssi)
            {
                if (rssi == -80)
                {
                    return -79;
                }

                if (rssi == 0)
                {
                    return -80;
                }

                return rssi;
            }
        }

        /// <summary>
        /// Runs on the main thread. It refreshes both sections and removes from the discovered list
        /// the first bridge whose parsed name equals the current bridge's parsed name. With no
        /// current bridge, a null name is parsed. The section hides when nothing is left.
        /// </summary>
        void INavigationBridgeElement.OnMessage()
        {
            SelmerelMainThread.AssertInvokeOnMainThread();

            _myBridgesView.IsVisible = ((BridgeCollection) BridgeService.Current.MyStorage).Bridges.Any();

            Refresh();

            var bridges = _discoveredBridges.Bridges;

            // hide ignored
            BridgeNameParsed currentParsed = BridgeName.ParseName(BridgeData.Current.CurrentBridge?.Name);
            BridgeViewModel toRemove = bridges.FirstOrDefault(otherBridgeVM =>
            {
                BridgeNameParsed otherParsed = BridgeName.ParseName(otherBridgeVM.Name);
                return currentParsed.Equals(otherParsed);
            });

            if (toRemove != null)
            {
                bridges.Remove(toRemove);
            }

            // Re-evaluated after the removal, so taking out the only entry hides the whole
            // discovered section.
            _discoveredHeader.IsVisible = _discoveredBridgesView.IsVisible = _discoveredBridges.Bridges.Any();
        }
    }
}
