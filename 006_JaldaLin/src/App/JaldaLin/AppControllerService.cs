/*
 * Tracks the one current Bluetooth peripheral and reports its connection state, which comes from
 * CurrentPeripheral.State and counts as NotPaired when there is no current peripheral. An
 * IController does the transport. Setup2 builds it lazily: a simulated one on virtual devices, a
 * BleController for discovery or ESP32 products, and otherwise a platform instance from
 * DependencyService. Reset disposes it. User actions go through OnUserActionForPeripheral to Pair
 * or Connect, and both end in ConnectInternal. The controller reports back through SetState and
 * the other On... callbacks, and SetState keeps the app service, the peripheral helper, the
 * offline preference and the reconnect loop in step. All state is static and shared, and the last
 * connected peripheral is saved to and restored from SelmerelPref.
 */
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class AppControllerService
    {
        private const string TAG = "Connection/AppControllerService";

        /// <summary>
        /// A null value means no controller exists yet; Reset sets it back to null, and
        /// PrepareDiscovery and ConnectInternal build a new one only while it is null.
        /// </summary>
        private static IController Controller { get; set; }

        public static bool IsInitialized => Controller != null;

        public static bool IsConnected => _state == ConnectionState.Connected;

        public static bool IsConnecting => _state == ConnectionState.Connecting;

        public static bool IsOffline => _state == ConnectionState.Offline;

        public static bool IsDisconnected => _state == ConnectionState.Disconnected;

        /// <summary>
        /// Counts only paired entries whose Identifier differs from the current peripheral's; with
        /// no current peripheral, every paired entry with a non-null Identifier counts.
        /// </summary>
        public static bool PairedExists => _pairedPeripherals.Peripherals.Any(x => x.Identifier != CurrentPeripheral?.Identifier);

        public static bool IsPaired => _state != ConnectionState.NotPaired;

        /// <summary>
        /// Every Is... state property reads this, so with no current peripheral only IsPaired is
        /// false and all the others are false as well.
        /// </summary>
        private static ConnectionState _state => CurrentPeripheral?.State ?? ConnectionState.NotPaired;

        public static ConnectionState DebugState => _state;

        /// <summary>
        /// Set from outside; StartDiscovery reads it to stop a discovery that is still running
        /// before it starts another.
        /// </summary>
        public static bool IsDiscovering { get; set; }

        private static SelmerelPeripheral _currentPeripheral;
        public static SelmerelPeripheral CurrentPeripheral
        {
            get => _currentPeripheral;
            // Raises CurrentPeripheralUpdated on every assignment, including null and the same
            // value.
            private set
            {
                _currentPeripheral = value;
                OnCurrentPeripheralUpdated();
            }
        }

        private static readonly PairedPeripherals _pairedPeripherals;

        /// <summary>
        /// Keyed by Identifier and filled by OnDiscovered with blue-mode peripherals only;
        /// StartDiscovery empties it.
        /// </summary>
        private static readonly Dictionary<string, SelmerelPeripheral> _discoveredPeripherals = new Dictionary<string, SelmerelPeripheral>();

        public static event Action DiscoveredPeripheralsChanged;

        public static event Action CurrentPeripheralUpdated;

        private static void OnCurrentPeripheralUpdated()
        {
            CurrentPeripheralUpdated?.Invoke();
        }

        public static ProductKey GetCurrentPeripheralProdKey()
        {
            return CurrentPeripheral?.ProdKey ?? ProductKey.None;
        }

        public static bool IsEsp32() => ProductId.IsEsp32(GetCurrentPeripheralProdKey());

        /// <summary>
        /// Non-ESP32 products get the input back unchanged. For ESP32, every "SelmerelBox" is
        /// replaced, in any letter case, with the name of the first product listed for the product
        /// id: with a product named "Lamp", "selmerelbox ready" becomes "Lamp ready".
        /// </summary>
        public static string Esp32OrBox(string input)
        {
            var prodKey = GetCurrentPeripheralProdKey();

            if (!ProductId.IsEsp32(prodKey))
                return input;

            var product = ProductRepository.GetProducts(prodKey.ProdId).FirstOrDefault();

            // No matching product stops a debugger and falls back to the unchanged text.
            if (product == null)
            {
                Debugger.Break();
                return input;
            }

            var name = product.Name;

            input = Regex.Replace(input, "SelmerelBox", name, RegexOptions.IgnoreCase);

            return input;
        }

        private static readonly AppPeripheralHelper _peripheralHelper;

        /// <summary>
        /// At this point Reset only sets Controller to null, since none has been built yet.
        /// </summary>
        static AppControllerService()
        {
            _pairedPeripherals = new PairedPeripherals();
            _peripheralHelper = new AppPeripheralHelper();

            Reset();
        }

        /// <summary>
        /// Returns a new list that leaves out the current peripheral, matching what PairedExists
        /// counts.
        /// </summary>
        public static List<SelmerelPeripheral> GetPairedPeripherals() => _pairedPeripherals.Peripherals.Where(x => x.Identifier != CurrentPeripheral?.Identifier).ToList();

        /// <summary>
        /// A nonzero uuid is accepted only while the current peripheral is an ESP32, and a zero is
        /// always stored. Because SetState clears Esp32Uuid on every real state change, this must
        /// be called after the state reaches its new value.
        /// </summary>
        public static void SetEsp32Uuid(uint uuid)
        {
            var esp32 = IsEsp32();
            Logger.Info(TAG, $"uuid:{uuid}, esp32:{esp32}");

            if (!esp32 && uuid != 0)
            {
                Logger.Error(TAG, "!esp32 && uuid != 0");
                return;
            }

            CurrentPeripheral.Esp32Uuid = uuid;
        }

        public static uint GetEsp32Uuid() => CurrentPeripheral?.Esp32Uuid ?? 0;

        /// <summary>
        /// Set at the start of Pair and Connect, and cleared in ConnectInternal once its delay has
        /// passed, or in Pair when the state has left Connecting; while it is set,
        /// OnUserActionForPeripheral ignores taps.
        /// </summary>
        private static bool _busy = false;

        /// <summary>
        /// Non-null only while EnableBluetooth waits for OnControllerAdapterStateChanged to report
        /// the adapter result.
        /// </summary>
        private static TaskCompletionSource<bool> _enableBluetoothTcs;

        private static int _reconnectTryCount = 0;
        private static CancellationTokenSource _cts;
        /// <summary>
        /// Limits retries only for connections the user started; background reconnects are not
        /// capped by this.
        /// </summary>
        private const int MaxTryCount = 2;
        /// <summary>
        /// Set by user actions and cleared once the state reaches Connected or Offline. While it is
        /// set, the RF region popup and Bluetooth prompts are shown and retries are capped.
        /// </summary>
        private static bool _connectingFromUser = false;

        public static void SetState(ConnectionState state)
        {
            Logger.Info(TAG, $"state:{state}");
            var lastChance = new Nix();

            try
            {
                lastChance.X($"s:{state}");
                // With no current peripheral nothing changes and no listener is notified.
                if (CurrentPeripheral == null)
                {
                    Logger.Info(TAG, "CurrentPeripheral is null");
                    return;
                }

                lastChance.X();
                Logger.Info(TAG, $"CurrentPeripheral.State:{CurrentPeripheral.State}");
                // Repeating the current state is ignored, so listeners are not notified twice.
                if (state == CurrentPeripheral.State)
                    return;

                lastChance.X();
                // The Pairing flag survives only while the state is Connecting.
                if (state != ConnectionState.Connecting)
                {
                    lastChance.X();
                    CurrentPeripheral.Pairing = false;
                }

                lastChance.X();
                if (state == ConnectionState.Connected)
                {
                    lastChance.X();
                    // Connected is expected only after Connecting. Reaching it ends any pending
                    // retry and zeroes the retry count.
                    if (!IsConnecting)
                        Debugger.Break();

                    ResetReconnector();
                }
                else if (state == ConnectionState.Connecting)
                {
                    lastChance.X();
                    // Connecting is expected only from Disconnected or Offline; IsDisconnected and
                    // IsOffline still read the old state here.
                    if (!IsDisconnected && !IsOffline)
                        Debugger.Break();
                }

                lastChance.X();
                // The uuid is cleared before the new state is stored, so from here on the Is...
                // properties reflect the new state.
                CurrentPeripheral.Esp32Uuid = 0;
                CurrentPeripheral.State = state;

                lastChance.X();
                if (_connectingFromUser)
                {
                    if (IsConnected || IsOffline)
                        _connectingFromUser = false;
                }

                lastChance.X();
                // The preference is written only on entering Connecting (false) or Offline (true);
                // Disconnected leaves it as it was, which decides what LoadCurrentPeripheral
                // restores.
                if (IsConnecting || IsOffline)
                    SelmerelPref.OfflineMode = state == ConnectionState.Offline;

                lastChance.X();
                var lastChance2 = new Nix();

                // A separate try keeps a failure while scheduling a reconnect from skipping the
                // helper and app notifications below.
                try
                {
                    lastChance2.X();
                    if (IsDisconnected)
                    {
                        lastChance2.X();
                        var bluetoothRequired = App.Current.Service.IsBluetoothRequired();

                        lastChance2.X();
                        if (bluetoothRequired)
                        {
                            lastChance2.X();
                            TryReconnect();
                            lastChance2.X();
                        }
                    }
                }
                catch (Exception e2)
                {
                    e2.ShitHappens(lastChance2);
                }

                lastChance.X();
                // Connected moves the service to Initializing, and Offline or Disconnected move it
                // to Offline; Connecting changes neither, but the app is still told about every
                // change that gets this far.
                if (IsConnected)
                {
                    lastChance.X();
                    _peripheralHelper.OnPeripheralConnected();
                    lastChance.X();
                    App.Current.Service.SetState(CoreServiceState.Initializing);
                    lastChance.X();
                }
                else if (IsOffline || IsDisconnected)
                {
                    lastChance.X();
                    _peripheralHelper.OnPeripheralDisconnected();
                    lastChance.X();
                    var app = App.Current;
                    lastChance.X();
                    var service = app.Service;
                    lastChance.X();
                    service.SetState(CoreServiceState.Offline);
                    lastChance.X();
                }

                lastChance.X();
                App.Current.OnControllerStateChanged();
                lastChance.X();
            }
            catch (Exception e)
            {
                e.ShitHappens(lastChance);
            }
        }

        /// <summary>
        /// The build number is turned into a FirmwareVersion and handed to the service. The helper
        /// step runs only if the service has moved to VersionReceived as a result.
        /// </summary>
        public static void OnFirmwareVersionReceived(int build)
        {
            var version = FirmwareVersion.CreateFromVersionNumber(build);
            Logger.Info(TAG, $"build:{build}, version:{version}");

            App.Current.Service.OnFirmwareVersionReceived(version);
            OnCurrentPeripheralUpdated();

            if (App.Current.Service.State != CoreServiceState.VersionReceived)
                return;

            _peripheralHelper.OnServiceVersionReceivedState();
        }

        /// <summary>
        /// Expects a current peripheral; listeners are told after both values are stored.
        /// </summary>
        public static void OnBoxBatteryInfoReceived(int batteryLevel, bool isCharging)
        {
            CurrentPeripheral.BatteryLevel = batteryLevel;
            CurrentPeripheral.IsCharging = isCharging;
            OnCurrentPeripheralUpdated();
        }

        /// <summary>
        /// Four cases by whether the identifier is known and blue mode is on: unknown and off is
        /// ignored; known and off is removed; known and on keeps the existing entry with its old
        /// Rssi; unknown and on is added and raises DiscoveredPeripheralsChanged.
        /// </summary>
        public static void OnDiscovered(SelmerelPeripheral peripheral)
        {
            var invalid = !peripheral.IsBlueModeEnabled;

            var found = _discoveredPeripherals.TryGetValue(peripheral.Identifier, out var existing);
            if (!found && invalid)
                return;

            if (found && invalid)
            {
                _discoveredPeripherals.Remove(existing.Identifier);
                return;
            }

            if (found)
                return;

            Logger.Info(TAG, "peripheral.Name:" + peripheral.Name + " peripheral.Identifier:" + peripheral.Identifier);
            _discoveredPeripherals.Add(peripheral.Identifier, peripheral);
            OnDiscoveredPeripheralsChanged();
        }

        private static void OnDiscoveredPeripheralsChanged()
        {
            DiscoveredPeripheralsChanged?.Invoke();
        }

        public static IList<SelmerelPeripheral> GetDiscoveredPeripherals()
        {
            // Strongest signal first: an Rssi of -40 sorts before -70.
            return _discoveredPeripherals.Values.OrderByDescending(box => box.Rssi).ToList();
        }

        public static SelmerelPeripheral FindDiscoveredPeripheral(string name)
        {
            // Compares names without case using the invariant culture and takes the first match in
            // dictionary order. A default pair has a null Key, so no match returns null.
            var kvp = _discoveredPeripherals.FirstOrDefault(x => string.Equals(x.Value.Name, name, StringComparison.InvariantCultureIgnoreCase));
            if (!string.IsNullOrEmpty(kvp.Key))
                return kvp.Value;

            return null;
        }

        /// <summary>
        /// Disposes and drops the controller so that the next Setup2 builds a fresh one for the
        /// current product and mode.
        /// </summary>
        public static void Reset()
        {
            Controller?.Dispose();
            Controller = null;
        }

        /// <summary>
        /// Classic is chosen only when not discovering and the product is not ESP32, and a
        /// simulator overrides both. For example, discovery false with a non-ESP32 product gets a
        /// new DependencyService instance, while discovery true always gets BleController. An
        /// existing controller is disposed first.
        /// </summary>
        private static void Setup2(bool discovery)
        {
            var prodKey = GetCurrentPeripheralProdKey();
            var dummy = Controller == null;
            var droid = Device.RuntimePlatform == Device.Android;
            var esp32 = ProductId.IsEsp32(prodKey);

            var simulator = DeviceInfo.DeviceType == DeviceType.Virtual;
            var classic = !discovery && !esp32;
            var ble = !classic;

            Logger.Info(TAG, $"prodKey:{prodKey}, dummy:{dummy}, droid:{droid}, discovery:{discovery}, esp32:{esp32}, classic:{classic}, ble:{ble}, simulator:{simulator}");

            if (!dummy)
                Reset();

            if (simulator)
            {
                Controller = new SimulatedController();
                return;
            }
            else if (ble)
            {
                Controller = new BleController();
                return;
            }

            Controller = DependencyService.Get<IController>(DependencyFetchTarget.NewInstance);
        }

        /// <summary>
        /// Restores the saved peripheral only when no controller exists and nothing is connected.
        /// </summary>
        public static void OnStartCore()
        {
            Logger.Info(TAG, $"IsInitialized:{IsInitialized}, IsConnected:{IsConnected}");
            if (IsInitialized) return;
            if (IsConnected) return;
            LoadCurrentPeripheral();
        }

        /// <summary>
        /// Clears the current peripheral, then rebuilds it from the saved id and name; an empty
        /// saved name means there is none. The restored state is Offline or Disconnected according
        /// to OfflineMode, and Disconnected can schedule a reconnect through SetState.
        /// </summary>
        private static void LoadCurrentPeripheral()
        {
            CurrentPeripheral = null;
            var id = SelmerelPref.LastConnectedId;
            var name = SelmerelPref.LastConnectedName;
            if (string.IsNullOrEmpty(name))
                return;
            Logger.Info(TAG, "name:" + name + ", id:" + id);
            CurrentPeripheral = new SelmerelPeripheral(id, name, 0);
            SetState(SelmerelPref.OfflineMode ? ConnectionState.Offline : ConnectionState.Disconnected);
        }

        /// <summary>
        /// Empty strings are written when there is no current peripheral, which
        /// LoadCurrentPeripheral reads as nothing saved.
        /// </summary>
        private static void SaveCurrentPeripheral()
        {
            if (CurrentPeripheral == null)
            {
                Logger.Info(TAG, "EMPTY");
                SelmerelPref.LastConnectedId = string.Empty;
                SelmerelPref.LastConnectedName = string.Empty;
                return;
            }

            Logger.Info(TAG, $"CurrentPeripheral:{CurrentPeripheral}");
            SelmerelPref.LastConnectedId = CurrentPeripheral.Identifier;
            SelmerelPref.LastConnectedName = CurrentPeripheral.Name;
        }

        /// <summary>
        /// Builds a discovery controller (BLE, or simulated) only when none exists; StartDiscovery
        /// depends on this having run.
        /// </summary>
        public static void PrepareDiscovery()
        {
            Logger.Info(TAG);

            if (Controller == null)
                Setup2(true);
        }


        /// <summary>
        /// Clears the current peripheral and its saved copy, unpairs everything unless
        /// multi-pairing is on, empties the discovered list and notifies listeners, then stops any
        /// running discovery before starting a new one for the given name.
        /// </summary>
        public static Task StartDiscovery(string peripheralNameToDiscover)
        {
            Logger.Info(TAG, $"peripheralNameToDiscover:{peripheralNameToDiscover}, BtMultiPairing:{App.Current.Features.Dev.BtMultiPairing}");
            ResetCurrentPeripheral();

            if (!App.Current.Features.Dev.BtMultiPairing)
            {
                Logger.Info(TAG, "UnpairAll...");
                Controller.UnpairAll();
            }

            _discoveredPeripherals.Clear();
            OnDiscoveredPeripheralsChanged();

            if (IsDiscovering)
                Controller.StopDiscovery();

            SetState(ConnectionState.Offline);

            return Controller.StartDiscovery(peripheralNameToDiscover);
        }

        public static void ValidatePairedPeripherals()
        {
            // Iterates over a copy because ForgetPeripheral changes the paired collection.
            foreach (var item in _pairedPeripherals.Peripherals.ToList())
                if (!Controller.IsPaired(item.Identifier))
                    _pairedPeripherals.ForgetPeripheral(item);
        }

        /// <summary>
        /// async void, so callers cannot await it, and exceptions are caught here. The peripheral
        /// is set to Disconnected before it becomes current, so SetState(Connecting) sees a real
        /// change from an allowed state. Reset nulls the controller, so ConnectInternal later
        /// builds a non-discovery one.
        /// </summary>
        public static async void Pair(SelmerelPeripheral peripheral)
        {
            var lastChance = new Nix();
            try
            {
                lastChance.X();
                Logger.Info(TAG, $"peripheral:{peripheral}");
                lastChance.X();
                if (peripheral == null)
                {
                    lastChance.X();
                    Debugger.Break();
                    return;
                }

                lastChance.X();
                _busy = true;

                lastChance.X();
                Controller?.StopDiscovery();

                lastChance.X();
                Reset();

                lastChance.X();
                peripheral.Pairing = true;
                peripheral.State = ConnectionState.Disconnected;
                CurrentPeripheral = peripheral;

                lastChance.X();
                SaveCurrentPeripheral();

                lastChance.X();
                _pairedPeripherals.AddPeripheral(peripheral);

                lastChance.X();
                SetState(ConnectionState.Connecting);

                lastChance.X();
                Logger.Info(TAG, "pause1");
                // After the two-second pause the state is checked again. If something moved it
                // away from Connecting, such as a disconnect, pairing stops and the busy flag is
                // cleared.
                await Task.Delay(2000);
                Logger.Info(TAG, "pause2");

                lastChance.X();
                if (!IsConnecting)
                {
                    lastChance.X();
                    _busy = false;
                    return;
                }

                lastChance.X();
                ConnectInternal();
                lastChance.X();
            }
            catch (Exception e)
            {
                e.ShitHappens(lastChance);
            }
        }

        /// <summary>
        /// Connects the current peripheral, not a passed one; it does nothing without one or when
        /// already connected.
        /// </summary>
        public static void Connect()
        {
            Logger.Info(TAG);

            if (CurrentPeripheral == null)
            {
                Debugger.Break();
                return;
            }

            if (IsConnected)
            {
                Debugger.Break();
                return;
            }

            _busy = true;
            ConnectInternal();
        }

        /// <summary>
        /// Shows the RF region popup only for user-started connects while the region is unset;
        /// cancelling it ends the attempt. The wait is 1000 ms for an iOS app on Mac and 500 ms
        /// otherwise. When Pair has already set Connecting, the SetState call here is a no-op.
        /// </summary>
        private static async void ConnectInternal()
        {
            var mac = DependencyService.Get<INativeService>().IsiOSApplicationOnMac();

            Logger.Info(TAG, $"_busy:{_busy}, mac:{mac}");

            if (_connectingFromUser && SelmerelPref.RfRegion == RadioFreqRegion.Unset)
            {
                var popup = new RfRegionPopup();
                var result = await popup.Show(App.CurrentPage);
                if (result != PopupResult.OK)
                    return;
            }

            if (Controller == null)
                Setup2(false);

            var delay = mac ? 1000 : 500;
            Logger.Info(TAG, $"pause1, delay:{delay}");
            await Task.Delay(delay);
            Logger.Info(TAG, "pause2");

            Logger.Info(TAG, $"DebugState:{DebugState}");
            if (IsConnected)
            {
                Debugger.Break();
            }
            SetState(ConnectionState.Connecting);

            _busy = false;

            // Prompts appear only for user-started connects. A failure sets Disconnected, which
            // can schedule another try through SetState.
            var bluetoothStatus = await CheckBluetoothStatus(_connectingFromUser);
            Logger.Info(TAG, $"bluetoothStatus:{bluetoothStatus}");

            if (!bluetoothStatus)
            {
                SetState(ConnectionState.Disconnected);
                return;
            }

            App.Current.Service.ValidateTalkback();
            Controller.Connect();
        }


        /// <summary>
        /// The state is set first, so listeners see Offline or Disconnected before the controller
        /// is torn down. Disconnected, but not Offline, may schedule a reconnect. The controller is
        /// then disposed, so the next connect builds a new one.
        /// </summary>
        public static void Disconnect(bool offline)
        {
            Logger.Info(TAG, $"offline:{offline}");
            SetState(offline ? ConnectionState.Offline : ConnectionState.Disconnected);

            if (Controller != null && Controller.IsBluetoothEnabled())
                Controller.Disconnect();
            Reset();
        }

        public static void OnControllerAdapterStateChanged(bool on)
        {
            Logger.Info(TAG);
            // A pending EnableBluetooth takes the result, and only that waiter is completed.
            // Otherwise an adapter turning off is handled as a non-offline disconnect.
            if (_enableBluetoothTcs != null)
            {
                _enableBluetoothTcs.SetResult(on);
                _enableBluetoothTcs = null;
                return;
            }

            if (!on)
                Disconnect(false);
        }

        private static bool IsBluetoothEnabled()
        {
            // Reports false when there is no controller.
            var result = Controller?.IsBluetoothEnabled() ?? false;
            Logger.Info(TAG, $"result:{result}");
            return result;
        }

        /// <summary>
        /// The task completes only when OnControllerAdapterStateChanged is called;
        /// CheckBluetoothStatus stops waiting after ten seconds.
        /// </summary>
        private static Task<bool> EnableBluetooth()
        {
            _enableBluetoothTcs = new TaskCompletionSource<bool>();
            Controller?.EnableBluetooth();
            return _enableBluetoothTcs.Task;
        }

        /// <summary>
        /// Bluetooth permission is required, and on Android BluetoothAdmin and Location as well. An
        /// enabled adapter returns true at once. Without feedback a disabled adapter returns false
        /// silently. Other platforms only show an alert. Android asks the user, shows progress and
        /// waits up to ten seconds for the adapter.
        /// </summary>
        public static async Task<bool> CheckBluetoothStatus(bool feedback)
        {
            var android = Device.RuntimePlatform == Device.Android;
            Logger.Info(TAG, $"android:{android}");

            var ok = await PermissionChecker.Check(Permission.Bluetooth, feedback);
            var ok2 = true;
            var ok3 = true;

            if (android)
            {
                ok2 = await PermissionChecker.Check(Permission.BluetoothAdmin, feedback);
                ok3 = await PermissionChecker.Check(Permission.Location, feedback);
            }

            Logger.Info(TAG, $"b:{ok}, ba:{ok2}, l:{ok3}");
            if (!ok || !ok2 || !ok3)
                return false;

            var enabled = IsBluetoothEnabled();
            Logger.Info(TAG, $"enabled:{enabled}");
            if (enabled)
                return true;

            if (!feedback)
                return false;

            if (!android)
            {
                await App.CurrentPage.DisplayAlert(LocalizationTodo.bluetooth_interface_is_disabled_or_permission_to_it_not_granted);
                return false;
            }

            var enableConfirmation = await App.CurrentPage.DisplayConfirmationAlert(Localization.Current.connection_bluetooth_disabled);
            Logger.Info(TAG, $"enableConfirmation:{enableConfirmation}");
            if (!enableConfirmation)
                return false;

            var popup = new SelmerelProgressPopup();
            popup.Message = LocalizationTodo.enabling_bluetooth_interface;
            popup.Show(App.CurrentPage);

            var enableBluetoothTask = EnableBluetooth();
            // Whichever finishes first wins; on timeout enabled stays false, so the failure alert
            // is shown.
            var completedTask = await Task.WhenAny(enableBluetoothTask, Task.Delay(10000));

            popup.Close();

            if (enableBluetoothTask == completedTask)
            {
                // Reading Result cannot block here because this task has already completed.
                enabled = enableBluetoothTask.Result;
                Logger.Info(TAG, $"EnableBluetooth finished. enabled:{enabled}");
            }
            else
            {
                Logger.Info(TAG, "EnableBluetooth timeout");
            }

            if (!enabled)
                await App.CurrentPage.DisplayAlert(LocalizationTodo.failed_to_enable_bluetooth_interface);

            return enabled;
        }

        /// <summary>
        /// Ignored while a pair or connect is starting up, and any pending retry is cancelled
        /// first. Offline or Disconnected peripherals are reconnected, NotPaired ones are paired,
        /// and Connecting or Connected ones fall through the switch with no action.
        /// </summary>
        public static void OnUserActionForPeripheral(SelmerelPeripheral peripheral)
        {
            if (_busy)
            {
                Logger.Info(TAG, "_connectingOrPairing == true. return");
                return;
            }
            if (peripheral == null)
            {
                Debugger.Break();
                Logger.Error(TAG, "peripheral == null");
                return;
            }

            Logger.Clear();
            Logger.Info(TAG, $"============= SIDEBAR ACTION peripheral:{peripheral} ===============");

            ResetReconnector();

            Logger.Info(TAG, $"peripheral.State:{peripheral.State}");
            switch (peripheral.State)
            {
                case ConnectionState.Offline:
                case ConnectionState.Disconnected:
                    {
                        App.Current.Service.ResetRequestQueue();

                        if (CurrentPeripheral != null && App.Current.Features.Dev.BtMultiPairing)
                        {
                            // A reference comparison. With multi-pairing, choosing another
                            // peripheral sends the current one offline and pairs the chosen one;
                            // otherwise Connect acts on CurrentPeripheral.
                            if (CurrentPeripheral != peripheral)
                            {
                                Disconnect(true);
                                Pair(peripheral);
                                break;
                            }
                        }

                        _connectingFromUser = true;
                        Connect();
                        break;
                    }

                case ConnectionState.NotPaired:
                    _connectingFromUser = true;
                    Pair(peripheral);
                    break;
            }
        }

        public static async Task PeripheralIsNotInBlueModeHandler()
        {
            Logger.Info(TAG);
            // The alert is shown on the main thread, since callers may be on a background thread.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                string message;
                message = "Light is not in blue mode. Please enable blue mode and try again.";
                await App.CurrentPage.DisplayAlert(message);
            });
        }

        public static bool CanWrite()
        {
            // Reports false when there is no controller, and a false result also stops an attached
            // debugger.
            var result = Controller?.CanWrite() ?? false;
            if (!result)
                Debugger.Break();
            return result;
        }

        public static void Send(string s)
        {
            // Without a controller the text is dropped.
            Controller?.Send(s);
        }

        /// <summary>
        /// Clears the saved copy too, so the next start restores nothing.
        /// </summary>
        public static void ResetCurrentPeripheral()
        {
            Logger.Info(TAG);
            CurrentPeripheral = null;
            SaveCurrentPeripheral();
        }

        public static async Task UploadSpecificVersion(FirmwareVersion version)
        {
            Logger.Info(TAG);
            await _peripheralHelper.UploadSpecificVersion(version);
        }

        public static FirmwareVersion GetPeripheralLatestVersionForAutoUpdate()
        {
            Logger.Info(TAG);
            return _peripheralHelper.GetLatestVersionForAutoUpdate();
        }

        public static async Task ResumeUpdate()
        {
            Logger.Info(TAG);
            await _peripheralHelper.ResumeUpdate();
        }

        public static void GoOnline()
        {
            App.Current.Service.SetState(CoreServiceState.Online);
            App.Current.Service.StartBackgroundWorkers();
            App.Current.OnControllerStateChanged();
        }

        /// <summary>
        /// Zeroes the retry count and cancels the latest pending delay; _cts is replaced on every
        /// try, so only the newest one is cancelled.
        /// </summary>
        private static void ResetReconnector()
        {
            Logger.Info(TAG);
            _reconnectTryCount = 0;
            _cts?.Cancel();
        }

        /// <summary>
        /// When set, every reconnect waits 10000 ms instead of the tiered interval.
        /// </summary>
        public static bool Rebooting = false;

        private static async void TryReconnect()
        {
            Logger.Info(TAG, $"_reconnectTryCount:{_reconnectTryCount}");

            // Only user-started connects are capped. With _connectingFromUser true and a count of
            // 2 the loop gives up, tells the helper and goes Offline. Background reconnects keep
            // retrying with longer delays.
            if (_reconnectTryCount < MaxTryCount || !_connectingFromUser)
            {
                await TryReconnect(GetReconnectDelay());
            }
            else
            {
                _peripheralHelper.OnServiceConnectFailed();
                ResetReconnector();
                SetState(ConnectionState.Offline);
            }
        }

        private static async Task TryReconnect(int delay)
        {
            Logger.Info(TAG, $"delay:{delay}, _reconnectTryCount:{_reconnectTryCount}");
            try
            {
                _cts = new CancellationTokenSource();
                // The token only stops Task.Run from starting the delay. A cancel during the delay
                // is caught by the check that follows, and a cancel before the start throws into
                // the catch.
                await Task.Run(async () => { await Task.Delay(delay); }, _cts.Token);
                if (_cts.IsCancellationRequested)
                    return;

                // If Bluetooth is no longer required the try is dropped without counting.
                if (!App.Current.Service.IsBluetoothRequired())
                    return;

                ++_reconnectTryCount;
                Connect();
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
                e.ShitHappens((string)null);
            }
        }

        /// <summary>
        /// Tiers by tries so far: 0 to 4, 5 to 19, 20 to 49, then 50 and above. A count of 7 uses
        /// ReconnectIntervalLt20Tries. User-started connects, capped at two tries, only reach the
        /// first tier.
        /// </summary>
        private static int GetReconnectDelay()
        {
            Logger.Info(TAG, $"Rebooting:{Rebooting}");
            if (Rebooting)
                return 10000;

            if (_reconnectTryCount < 5)
                return Timings.CoreService.ReconnectIntervalLt5Tries;

            if (_reconnectTryCount < 20)
                return Timings.CoreService.ReconnectIntervalLt20Tries;

            if (_reconnectTryCount < 50)
                return Timings.CoreService.ReconnectIntervalLt50Tries;

            return Timings.CoreService.ReconnectIntervalMt50Tries;
        }
    }
}
