/*
 * Picks the way to reach a bridge, Bluetooth LE or Wi-Fi, finds its address and hands it to
 * BridgeService to connect. User actions enter through ConnectFromUser, ConnectWithUserSelection
 * and DisconnectAndSwitchConnectionMethod; the automatic path enters through
 * ConnectFromReconnector. Wi-Fi addresses come first from a search on the phone's current network
 * (STA), then by joining the bridge's own access point (AP). User-started Wi-Fi searches share one
 * static CancellationTokenSource, which PrepareNetworkConnect replaces, so a new attempt cancels
 * the previous one. Every path ends in ConnectBridge, which stores the method, address and source
 * on the bridge's runtime state before connecting.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace JaldaLin {
    public static class BridgeConnector {
        const string TAG = "Connection/BridgeConnector";

        /// <summary>
        /// Shared by all user-started Wi-Fi searches; it is set by PrepareNetworkConnect and must
        /// be set before ConnectWifi or ConnectFromUserDisconnected reads its Token.
        /// </summary>
        static CancellationTokenSource _networkCts;

        public static async Task ConnectFromUser (Bridge bridge)
        {
            Logger.Info (TAG, $"bridge:{bridge}");

            try {
                var disconnected = bridge.Runtime.State.HasFlag (BridgeState.Disconnected);
                var discovered = bridge.Runtime.State.HasFlag (BridgeState.Discovered);
                Logger.Info (TAG, $"disconnected:{disconnected}, discovered:{discovered}");

                // Nothing is done unless the Disconnected flag is set; a freshly discovered bridge
                // goes through the scan path, and a known one goes through the stored-method path.
                if (!disconnected)
                    return;

                if (discovered)
                    await ConnectFromUserScan (bridge);
                else
                    await ConnectFromUserDisconnected (bridge);
            } catch (Exception e) {
                Logger.Warn (TAG, e);
                await SelmerelNavigation.Current.DisplayAlert ($"FAILED: {e.Message}");
            }
        }

        public static async Task DisconnectAndSwitchConnectionMethod (bool switchMethod = true)
        {
            var bridge = BridgeData.Current.CurrentBridge;
            Logger.Info (TAG, $"bridge:{bridge}");

            // The configured Wi-Fi mode is read before disconnecting and later decides which Wi-Fi
            // routes are tried.
            var mode = bridge.Runtime.WifiStatus.GetConfiguredMode ();
            var trySTA = false;
            var tryAP = false;

            var method = bridge.LastConnectionMethod;

            try {
                await BridgeService.Current.Disconnect (true);

                // When switching away from BLE, STA and AP are tried only if the bridge's
                // configured mode has that flag. When switching to BLE, or when not switching at
                // all, both stay false, so a Wi-Fi connect then works only with an already known
                // NetworkAddress.
                if (switchMethod) {
                    if (method == BridgeConnectionMethod.Wifi) {
                        method = BridgeConnectionMethod.Ble;
                    } else {
                        method = BridgeConnectionMethod.Wifi;
                        trySTA = mode.HasFlag (WifiMode.Client);
                        tryAP = mode.HasFlag (WifiMode.Ap);
                    }
                }
                await ConnectFromUserDisconnected (bridge, method, trySTA, tryAP);
            } catch (Exception e) {
                Logger.Info (TAG, e.Message);
                await SelmerelNavigation.Current.DisplayAlert (e.Message);
            }
        }

        public enum UserSelection {
            Unknown,
            Bluetooth,
            Wifi,
            /// <summary>
            /// None has the same value as Unknown.
            /// </summary>
            WifiNetworkAddress, None = Unknown
        }

        public static async void ConnectWithUserSelection (Bridge bridge, UserSelection selection)
        {
            try {
                Logger.Info (TAG, $"bridge:{bridge}, selection:{selection}");

                // Only Bluetooth and Wifi are accepted here, so WifiNetworkAddress and Unknown end
                // in the error alert.
                if (selection != UserSelection.Bluetooth && selection != UserSelection.Wifi)
                    throw new Exception ($"Unsupported user selection:{selection}");

                var isWifi = selection == UserSelection.Wifi;
                var method = isWifi ? BridgeConnectionMethod.Wifi : BridgeConnectionMethod.Ble;

                var trySTA = isWifi;
                var tryAP = isWifi;
                // In developer mode, a declined confirmation turns AP off, leaving an STA-only
                // search.
                if (tryAP && SystemInfo.Current.DeveloperMode)
                    tryAP = await SelmerelNavigation.Current.DisplayConfirmationAlert ("DEV: Try AP+STA or STA only?");

                await ConnectFromUserDisconnected (bridge, method, trySTA, tryAP);
            } catch (Exception e) {
                Logger.Info (TAG, e.Message);
                await SelmerelNavigation.Current.DisplayAlert (e.Message);
            }
        }

        /// <summary>
        /// Returns the bridge's network address, tries STA and then AP as allowed, and returns null
        /// only when the token is cancelled; any other failure throws. OnWifiDiscovering and
        /// OnWifiDiscovered always come as a pair thanks to the finally block.
        /// </summary>
        static async Task<string> GetBridgeNetworkAddress (Bridge bridge, bool trySTA, bool tryAP, CancellationToken token)
        {
            Logger.Info (TAG, $"bridge:{bridge}, trySTA:{trySTA}, tryAP:{tryAP}");

            string address = null;
            try {
                bridge.OnWifiDiscovering ();

                var currentSsid = await WifiNativeTools.GetCurrentNetwork (token);

                // STA is tried only when the phone reports a current network, and a failure is
                // swallowed only if AP is still left to try.
                if (trySTA && !String.IsNullOrEmpty (currentSsid)) {
                    try {
                        // try to connect over network
                        address = await WifiArtNet.GetBridgeAddressWithArtNetSearch (bridge.Name, token, true);
                    } catch (Exception e) {
                        if (!tryAP)
                            throw e;
                    }
                }

                if (token.IsCancellationRequested)
                    return null;

                if (address == null && tryAP) {
                    var bridgeSsid = BridgeName.ToSsid (bridge.Name);
                    // Joining is skipped if the phone is already on the SSID derived from the
                    // bridge name.
                    var alreadyInBridgeSsid = bridgeSsid == currentSsid;

                    Logger.Info (TAG, $"bridgeSsid:{bridgeSsid}, currentSsid:{currentSsid}, alreadyInBridgeSsid:{alreadyInBridgeSsid}");

                    if (!alreadyInBridgeSsid) {
                        bool joined = await WifiNativeTools.Join (bridge.Name, token);

                        if (token.IsCancellationRequested)
                            return null;
                        if (!joined)
                            throw new Exception ($"Failed to connect {bridge.Name} Access Point");
                    }

                    // wait for AP to be usable
                    await Task.Delay (2000);

                    address = await WifiArtNet.GetBridgeAddressWithArtNetSearch (bridge.Name, token, true);

                    if (address == null)
                        throw new Exception ($"Connected to {bridge.Name} Access Point, but failed to get network address");

                }

                // Reached with no address when neither route ran, for example trySTA is false or
                // there is no current network while tryAP is false.
                if (address == null)
                    throw new Exception ($"Failed to get {bridge.Name} network address");

                return address;

            } catch (Exception e) {
                Logger.Warn (TAG, e);
                throw;
            } finally {
                bridge.OnWifiDiscovered ();
            }
        }

        /// <summary>
        /// Offers only the methods the bridge supports; cancelling or closing the sheet leaves
        /// Unknown.
        /// </summary>
        public static async Task<UserSelection> SelectConnectionMethodByUser (Bridge bridge)
        {
            var selection = UserSelection.Unknown;

            var alert = SelmerelNavigation.Current.CreateActionSheet ()
                .SetTitle (LocalizationTodo.TODO ("How do you want to connect?"))
                .AddCancel ();

            if (bridge.CanBluetooth ())
                alert.AddItem ("Bluetooth", () => selection = UserSelection.Bluetooth);

            if (bridge.CanWifi ())
                alert.AddItem ("WIFI", () => selection = UserSelection.Wifi);

            await alert.Display ();
            return selection;
        }

        static async Task ConnectFromUserScan (Bridge bridge)
        {
            Logger.Info (TAG, $"bridge:{bridge}");

            var source = BridgeConnectSource.User;

            var scanFlags = bridge.Runtime.ScanFlags;

            UserSelection selection = UserSelection.Unknown;

            // Order of choice: ask the user if the scan saw BLE and the bridge can use it;
            // otherwise use a known Bluetooth address, then a known network address, and only then
            // a Wi-Fi search.
            if (scanFlags.HasFlag (BridgeScanFlags.Ble) && bridge.CanBluetooth ()) {
                selection = await SelectConnectionMethodByUser (bridge);
            } else if (bridge.BluetoothAddress != null) {
                selection = UserSelection.Bluetooth;
            } else if (bridge.NetworkAddress != null) {
                selection = UserSelection.WifiNetworkAddress;
            } else {
                selection = UserSelection.Wifi;
            }

            // Unknown here means the user cancelled the action sheet.
            if (selection == UserSelection.Unknown)
                return;

            // Called before any branch so ConnectWifi finds a fresh token source.
            PrepareNetworkConnect ();

            if (selection == UserSelection.Bluetooth) {
                ConnectBridge (bridge, BridgeConnectionMethod.Ble, bridge.BluetoothAddress, source);
            } else if (selection == UserSelection.Wifi) {
                await ConnectWifi (bridge, source);
            } else {
                ConnectBridge (bridge, BridgeConnectionMethod.Wifi, bridge.NetworkAddress, source);
            }
        }

        static async Task ConnectWifi (Bridge bridge, BridgeConnectSource source)
        {
            Logger.Info (TAG, $"bridge:{bridge}, source:{source}");

            // reset last connection method so we can try a different one later
            BridgeService.Current.ResetLastConnectionMethod ();

            string address = await GetBridgeNetworkAddress (bridge, true, true, _networkCts.Token);
            // GetBridgeNetworkAddress returns null only on cancellation, so a cancelled search
            // ends quietly without connecting.
            if (address == null)
                return;

            ConnectBridge (bridge, BridgeConnectionMethod.Wifi, address, source);
        }

        static async Task ConnectFromUserDisconnected (Bridge bridge, BridgeConnectionMethod method = BridgeConnectionMethod.Unknown, bool trySTA = true, bool tryAP = true)
        {
            PrepareNetworkConnect ();

            Logger.Info (TAG, $"bridge:{bridge}, method:{method}, trySTA:{trySTA}, tryAP:{tryAP}");

            // Default choice: BLE when the bridge can't use Wi-Fi, or when it has a Bluetooth
            // address and Wi-Fi was not the last method used; otherwise Wi-Fi.
            if (method == BridgeConnectionMethod.Unknown) {
                if (!bridge.CanWifi ())
                    method = BridgeConnectionMethod.Ble;
                else if (!String.IsNullOrEmpty (bridge.BluetoothAddress) && bridge.LastConnectionMethod != BridgeConnectionMethod.Wifi)
                    method = BridgeConnectionMethod.Ble;
                else
                    method = BridgeConnectionMethod.Wifi;
            }

            string address;
            if (method == BridgeConnectionMethod.Ble) {
                address = bridge.BluetoothAddress;
            } else {
                address = bridge.NetworkAddress;
                // A stored network address skips the search completely; trySTA and tryAP matter
                // only without one.
                if (address == null) {
                    address = await GetBridgeNetworkAddress (bridge, trySTA, tryAP, _networkCts.Token);
                }
            }
            // Covers a bridge with no stored Bluetooth address and a cancelled Wi-Fi search; both
            // end without connecting.
            if (address == null)
                return;

            ConnectBridge (bridge, method, address, BridgeConnectSource.User);
        }

        public static void CancelNetworkConnect ()
        {
            Logger.Info (TAG);
            // Setting the field to null after Cancel means a later Prepare always creates a new
            // source rather than reusing a cancelled one.
            _networkCts?.Cancel ();
            _networkCts = null;
        }

        static void PrepareNetworkConnect ()
        {
            Logger.Info (TAG);
            CancelNetworkConnect ();
            _networkCts = new CancellationTokenSource ();
        }

        /// <summary>
        /// Runs on the main thread with the reconnector's own token, so CancelNetworkConnect does
        /// not stop it. Errors are only logged, never shown, apart from the missing Wi-Fi alert.
        /// </summary>
        public static async Task ConnectFromReconnector (Bridge bridge, CancellationToken token)
        {
            SelmerelMainThread.AssertInvokeOnMainThread ();
            Logger.Info (TAG, $"bridge:{bridge}");

            try {
                BridgeConnectionMethod method = bridge.LastConnectionMethod;

                string address;
                if (method == BridgeConnectionMethod.Ble) {
                    address = bridge.BluetoothAddress;
                } else if (method == BridgeConnectionMethod.Wifi) {
                    address = bridge.NetworkAddress;
                    if (address == null) {
                        try {
                            // Without an active Wi-Fi profile, the user is alerted and the attempt
                            // ends before any search.
                            if (!Connectivity.ConnectionProfiles.Contains (ConnectionProfile.WiFi)) {
                                await SelmerelNavigation.Current.DisplayAlert ("WIFI connection cannot be established.");
                                throw new Exception ("WIFI connection cannot be established.");
                            }

                            address = await GetBridgeNetworkAddress (bridge, trySTA: true, tryAP: true, token);
                        } catch (Exception e) {
                            Logger.Warn (TAG, e);
                            throw;
                        }
                    }
                } else if (!String.IsNullOrEmpty (bridge.BluetoothAddress)) {
                    method = BridgeConnectionMethod.Ble;
                    address = bridge.BluetoothAddress;
                } else {
                    throw new Exception ("Unknown connection method");
                }

                ConnectBridge (bridge, method, address, BridgeConnectSource.Reconnector);
            } catch (Exception e) {
                Logger.Warn (TAG, e);
            }
        }

        static void ConnectBridge (Bridge bridge, BridgeConnectionMethod method, string address, BridgeConnectSource source)
        {
            Logger.Info (TAG, $"bridge:{bridge}, method:{method}, address:{address}, source:{source}");

            // The runtime fields are written before Connect, which reads the method, address and
            // source from the bridge.
            bridge.Runtime.ConnectionMethod = method;
            bridge.Runtime.ConnectionAddress = address;
            bridge.Runtime.ConnectSource = source;

            BridgeService.Current.ResetLastConnectionMethod ();
            BridgeService.Current.Connect (bridge);
        }
    }
}
