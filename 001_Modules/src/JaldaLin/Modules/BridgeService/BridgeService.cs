/*
 * Connects, disconnects and unpairs bridges by routing each bridge to one of four controllers, and
 * checks Bluetooth permissions and adapter state before that work. The singleton comes from Init,
 * and OnStartCore must run before the rest, because it creates the controllers, Admin and the
 * stored bridge list. The three cancellation sources double as busy flags: Connect2 and UnpairImpl
 * refuse to start while any is set, and Disconnect2 cancels an in-flight connect. Controllers
 * report back through the client callbacks, which funnel into OnControllerDisconnected on the main
 * thread; that method either starts the reconnector or shows a failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>
    /// Acts as the client passed to Admin.Init and to every controller's Init, so their callbacks
    /// land in the public On... methods below.
    /// </summary>
    public class BridgeService : IBridgeService, IBluetoothAdminClient, IControllerClient
    {
        private const string TAG = "Connection/BridgeService";

        /// <summary>
        /// Assigned only by Init; callers reach the service through this static.
        /// </summary>
        public static BridgeService Current;

        /// <summary>
        /// Private and owned by this instance; Connect stops it for user-started connects, and
        /// OnControllerConnected resets it.
        /// </summary>
        private readonly BridgeReconnector _reconnector;
        private readonly BridgeUserActions _userActions;

        /// <summary>
        /// A second call only breaks into an attached debugger and then replaces the existing
        /// instance anyway.
        /// </summary>
        public static void Init()
        {
            if (Current != null)
            {
                System.Diagnostics.Debugger.Break();
            }
            Current = new BridgeService();
        }
        
        /// <summary>
        /// Stays null until the first OnStartCore, so any member that reads it before then throws.
        /// </summary>
        private BridgeStorageCollection _storage;
        private readonly BridgeUpdateHelper _bridgeHelper;
        
        /// <summary>
        /// Connect2 and WebLogin observe this token; Disconnect2 and OnPeripheralDisconnected
        /// cancel it to abort a connect.
        /// </summary>
        private System.Threading.CancellationTokenSource _connectCts;
        /// <summary>
        /// Its token is passed to controller.Disconnect, and its non-null value makes Connect2 and
        /// UnpairImpl report busy.
        /// </summary>
        private System.Threading.CancellationTokenSource _disconnectCts;
        /// <summary>
        /// Nothing reads its token; it is set and cleared only to mark an unpair as running.
        /// </summary>
        private System.Threading.CancellationTokenSource _unpairCts;
        
        /// <summary>
        /// On a virtual device OnStartCore leaves the Classic and LE controllers null, which is why
        /// their Init calls use ?.
        /// </summary>
        private IController ControllerClassic { get; set; }
        private IController ControllerLe { get; set; }
        private IController ControllerWeb { get; set; }
        private IController ControllerSim { get; set; }

        public IBluetoothAdmin Admin { get; set; }

        /// <summary>
        /// Resolves the controller for BridgeData.Current.CurrentBridge; with no current bridge it
        /// returns null after a debugger break.
        /// </summary>
        private IController GetController()
        {
            if (BridgeData.Current.CurrentBridge == null) { System.Diagnostics.Debugger.Break(); return null; }
            return GetController(BridgeData.Current.CurrentBridge);
        }

        /// <summary>
        /// Checks are ordered: simulation first, then a Wifi connection method, then the product
        /// key. For example, a non-simulated ESP32 bridge on Bluetooth gets ControllerLe, and the
        /// same bridge with ConnectionMethod Wifi gets ControllerWeb; a non-ESP32 Bluetooth bridge
        /// gets ControllerClassic.
        /// </summary>
        private IController GetController(Bridge bridge)
        {
            if (bridge == null) { System.Diagnostics.Debugger.Break(); return null; }
            if (bridge.Simulation)
            {
                return ControllerSim;
            }
            if (bridge.Runtime.ConnectionMethod == BridgeConnectionMethod.Wifi)
            {
                return ControllerWeb;
            }
            if (!ProductId.IsEsp32(bridge.Runtime.ProdKey))
            {
                return ControllerClassic;
            }
            return ControllerLe;
        }

        /// <summary>
        /// Admin is assigned only in OnStartCore's one-time block, so this also tells whether the
        /// controllers and storage exist.
        /// </summary>
        public bool IsInitialized => Admin != null;

        public BridgeStorageCollection MyStorage => _storage;

        /// <summary>
        /// The BridgeState message is always sent on the main thread, whichever thread calls this.
        /// </summary>
        private void OnChanged()
        {
            SelmerelMainThread.EnsureInvokeOnMainThread(() =>
            SelmerelMessaging.Current.Send(new Messages.BridgeState()));
        }
        public Bridge GetLastConnectedBridge()
        {
            return _storage.GetLastConnectedBridge();
        }

        /// <summary>
        /// Guards the step in OnControllerDisconnected that closes the controller and clears the
        /// current bridge.
        /// </summary>
        private readonly object _locker = new object();

        /// <summary>
        /// Private, so the only way to get an instance is through Init.
        /// </summary>
        private BridgeService()
        {
            _bridgeHelper = new BridgeUpdateHelper();
            _reconnector = new BridgeReconnector();
            _userActions = new BridgeUserActions();
            _userActions.Init();
        }
        
        /// <summary>
        /// Runs one full connect attempt: it drops any existing connection, opens and connects the
        /// chosen controller, runs WebLogin where the controller supports it, then sends init
        /// commands. Success ends in OnControllerConnected; a reboot or failed init ends in a
        /// disconnect plus reconnect; any other failure closes the controller and either hands over
        /// to the reconnector or shows alerts built from the controller's errors.
        /// </summary>
        private async Task Connect2(Bridge bridge)
        {
            // Only one connect, disconnect or unpair may run at a time; a second request is
            // dropped rather than queued.
            if (_connectCts != null || _disconnectCts != null || _unpairCts != null)
            {
                Logger.Warn(TAG, "Already connecting => return");
                return;
            }
            try
            {
                // Expects the main thread, but a debugger break is the only check and execution
                // continues.
                if (!SelmerelMainThread.IsMainThread)
                {
                    System.Diagnostics.Debugger.Break();
                }
                // Created inside the try so that the finally block clears it on every exit,
                // including the early returns below.
                _connectCts = new System.Threading.CancellationTokenSource();

                var reconnector = bridge.Runtime.ConnectSource == BridgeConnectSource.Reconnector;
                var offline = SelmerelPref.offline_mode;
                Logger.Info(TAG, $"reconnector:{reconnector}, offline:{offline}");

                // Connect sets offline mode for user-started connects, so this branch clears the
                // request queue for user connects; a reconnector attempt is not expected here.
                if (offline)
                {
                    if (reconnector)
                    {
                        System.Diagnostics.Debugger.Break();
                    }

                    CoreService.Current.ResetRequestQueue();
                }

                Logger.Info(TAG, $"bridge:{bridge}");

                // While another bridge is connected, a user connect first tears it down, whereas a
                // reconnector attempt gives up (the finally still clears _connectCts).
                if (BridgeData.Current.IsConnected)
                {
                    Logger.Info(TAG, $"IsConnected!, BridgeData.Current.CurrentBridge:{BridgeData.Current.CurrentBridge}");
                    if (reconnector)
                    {
                        System.Diagnostics.Debugger.Break();
                        return;
                    }
                    var conectedController = GetController();
                    BridgeData.Current.CurrentBridge.OnBeginDisconnecting();
                    Logger.Info(TAG, "conectedController.Disconnect started...");
                    await conectedController.Disconnect(System.Threading.CancellationToken.None);
                    Logger.Info(TAG, "conectedController.Disconnect finished.");
                    BridgeData.Current.CurrentBridge.OnEndDisconnecting();
                    // Called with no arguments, this resolves the current bridge, clears it and
                    // ends by calling Reconnect, because offline defaults to false.
                    OnControllerDisconnected();

                    // Puts 1.5 s between the old disconnect and opening the new controller.
                    await Task.Delay(1500);
                    Logger.Info(TAG, "after wait1");
                }

                bool isIOS = SystemInfo.Current.IsIOS;

                var controller = GetController(bridge);
                // The controller is opened before the bridge enters the connecting state, and it
                // is closed again later only on the failure paths.
                controller.Open();
                
                bridge.OnBeginConnecting();
                
                string address = bridge.Runtime.ConnectionAddress;
                Logger.Info(TAG, "address:" + address);

                // With no address the attempt ends as not connected, before any connect call or
                // error collection.
                if (string.IsNullOrEmpty(address))
                {
                    Logger.Error(TAG, "address is null");
                    bridge.OnEndConnecting(false);
                    return;
                }

                // If Connect throws, this initial instance is what the checks below examine.
                var result = new ConnectResult();

                if (isIOS)
                {
                    await Task.Delay(2000);
                    Logger.Info(TAG, "AFTER DELAY2 2000!");
                }

                try
                {
                    // Clears errors first so that GetErrors below returns only the errors from
                    // this attempt.
                    controller.ClearErrors();
                    result = await controller.Connect(address, _connectCts.Token);
                    if (result.Success)
                    {
                        // Only IController2 controllers run the login exchange; a failed login
                        // marks the bridge as rebooting and clears Success, which routes it to the
                        // disconnect branch.
                        if (controller is IController2 controller2)
                        {
                            if (!await WebLogin(controller2, bridge, _connectCts.Token))
                            {
                                bridge.Runtime.State |= BridgeState.Reboot;
                                result.Success = false;
                            }
                        }
                    }
                }
                catch (OperationCanceledException e)
                {
                    // Cancellation comes from Disconnect2 or OnPeripheralDisconnected; clearing
                    // the errors makes the later errors.Any check return early, so the user sees
                    // no alert.
                    Logger.Warn(TAG, e);
                    controller.ClearErrors();
                }
                catch (Exception e)
                {
                    Logger.Warn(TAG, e);
                }

                var connected = result.Success;

                // A Reboot flag, whether set by the controller or by the failed WebLogin above,
                // forces the disconnect branch even when Connect succeeded.
                var rebooting = bridge.Runtime.State.HasFlag(BridgeState.Reboot);
                Logger.Info(TAG, $"connected:{connected}, disconecting:{rebooting}");
                // Snapshots the errors before Disconnect or Close can change the controller's
                // state.
                var errors = controller.GetErrors().ToList();

                bridge.OnEndConnecting(connected);

                // SelectBridge must come first, because ProcessInitResult and the init commands
                // act on BridgeData.Current.CurrentBridge.
                if (connected && !rebooting)
                {
                    SelectBridge(bridge);
                    CoreService.Current.ValidateTalkback();
                    CoreService.Current.BinModeSet(false);
                    var userTapIgnoreInitError = AppFeatures.Dev.BinModeDisable;
                    // A null result means the init exchange failed, and the code falls through to
                    // set rebooting below.
                    var result2 = await CoreService.Current.SendInitCommandsAsync(userTapIgnoreInitError);
                    if (result2 != null)
                    {
                        Logger.Info(TAG, $"version:{result2.Version} apikey set:{!string.IsNullOrEmpty(result2.ApiKey)}");
                        // The Esp32Uuid comes from the transport-level ConnectResult, while Wifi
                        // status, node status and ApiKey come from the init reply.
                        ProcessInitResult(result.Esp32Uuid, result2);
                        _storage.OnConnected(bridge);
                        Save();

                        // OnStartCore later hands these values to _storage.Load.
                        SelmerelPref.last_connected_id = bridge.Identifier;
                        SelmerelPref.last_connected_name = bridge.Name;
                        // The state moves to Initializing, then OnControllerConnected runs, then
                        // the state becomes VersionReceived.
                        CoreService.Current.SetState(CoreServiceState.Initializing);

                        BridgeData.Current.FirmwareVersion = result2.Version;

                        OnControllerConnected();
                        CoreService.Current.SetState(CoreServiceState.VersionReceived);

                        // In BLE debug mode the command debugger page replaces the normal
                        // post-connect update check.
                        if (AppFeatures.Dev.BleDebug)
                        {
                            var page = new CommandDebuggerPage();
                            SelmerelNavigation.Current.PushAsync(page);
                            return;
                        }
                        _bridgeHelper.OnConnectedWithVersion();
                        return;
                    }

                    // A failed init is handled like a reboot: the link is torn down and the
                    // reconnector is started, with no user alert.
                    rebooting = true;
                }

                // Errors are cleared, so no alert is shown; OnControllerDisconnected is passed
                // this bridge, closes its controller and, with offline false, calls Reconnect.
                if (rebooting)
                {
                    errors.Clear();
                    Logger.Info(TAG, "controller.Disconnect started...");
                    try
                    {
                        await controller.Disconnect(System.Threading.CancellationToken.None);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(TAG, e);
                    }

                    Logger.Info(TAG, "controller.Disconnect finished.");
                    OnControllerDisconnected(bridge);
                    return;
                }

                {
                    Logger.Info(TAG, "controller.Close...");
                    // Plain failures only close the controller; no disconnect is sent and no
                    // disconnect callbacks run.
                    controller.Close();
                }

                // Failed reconnector attempts hand control back to the reconnector silently,
                // before any error alerts are built.
                if (reconnector)
                {
                    Reconnect();
                    return;
                }

                // An attempt that failed but logged no errors, such as a cancelled one, ends
                // without feedback.
                if (!errors.Any())
                {
                    return;
                }

                Logger.Info(TAG, "prepare errors for user...");
                var modeChanged = errors.Any(e => e.Type == ControllerErrorType.ModeChanged);
                var hardwareFailed = errors.Any(e =>
                    e.Type == ControllerErrorType.HardwareFailed ||
                    e.Type == ControllerErrorType.NoSound ||
                    e.Type == ControllerErrorType.AdapterOff
                );
                var wifi = errors.Any(e => e.Type == ControllerErrorType.WifiError);

                // Only products that ProductId.IsLight accepts get the mode-change prompt; for
                // others a ModeChanged error produces the generic failure alert. For example,
                // ModeChanged on a non-light product ends up showing DisplayBridgeConnectFailed.
                if (modeChanged && !ProductId.IsLight(bridge.Runtime.ProdKey))
                {
                    modeChanged = false;
                    hardwareFailed = true;
                }

                try
                {
                    // Confirming starts Connect again for the same bridge; either way this path
                    // returns before the error log below.
                    if (modeChanged)
                    {
                        var please_tap = await SelmerelNavigation.Current.CreateAlert()
                            .SetMessage(Localization.Current.sidebar_connect_bluemode)
                            .DisplayConfirmationOkCancel();
                        if (please_tap)
                        {
                            Connect(bridge);
                        }

                        return;
                    }

                    // The hardware and Wifi alerts are independent, so both can appear one after
                    // the other.
                    if (hardwareFailed)
                    {
                        await DisplayBridgeConnectFailed(bridge.Name, bridge.Runtime.ProdKey);
                    }

                    if (wifi)
                    {
                        var message = string.Format(LocalizationTodo.DevTODO("The WIFI Connection to {0} failed. Try to reboot your device."), bridge.Name);
                        await SelmerelNavigation.Current.DisplayAlert(message);
                    }
                }
                catch (Exception e)
                {
                    // Alert failures are passed to Tiamat.ShitHappens, and the error log below is
                    // still written.
                    Tiamat.ShitHappens(e);
                }

                // Each error is written as a type/description pair followed by a separator line.
                var sb = new System.Text.StringBuilder();
                foreach (var e in errors)
                {
                    sb.AppendLine($"type:{e.Type}, description:{e.Description}");
                    sb.AppendLine("------------");
                }

                var errorLog = sb.ToString();
                Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
                Logger.Info(TAG, "errorLog:" + errorLog);
                Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
            }
            finally
            {
                // Clears the busy flag on every exit path so that a later connect, disconnect or
                // unpair can start.
                _connectCts = null;
            }
        }

        /// <summary>
        /// Runs a request/response state machine over the controller. It opens with "s0=0"; an
        /// EnterAppKey reply leads to APP_KEY and then API_KEY when both keys are known, and to a
        /// user PIN prompt otherwise; Success or Failure ends the loop. Each send waits at most
        /// 5000 ms and observes the token. A reply that does not move the state resends the last
        /// request, and an unrecognised first reply exits with result still true.
        /// </summary>
        private async Task<bool> WebLogin(IController2 controller2, Bridge bridge, System.Threading.CancellationToken token)
        {
            Logger.Info(TAG);
            var app_key = Wifi.APP_KEY;
            var api_key = bridge?.ApiKey;
            Logger.Info(TAG, $"app_key set:{!string.IsNullOrEmpty(app_key)}, api_key set:{!string.IsNullOrEmpty(api_key)}");
            var loginState = ControllerLoginState.Initial;
            string loginRequest = "s0=0" + "\n";
            bool result = true;
            while (true)
            {
                // Logs only the text before '=', so key and PIN values never reach the log.
                Logger.Info(TAG, "loginRequest:" + loginRequest.Split('=')[0]);
                byte[] bytes = Encoding.UTF8.GetBytes(loginRequest);
                var response = await controller2.SendAsync(bytes).WaitForTaskWithTimeout2(5000, token, "web.login");
                var loginResponse = ControllerLoginResponseParser.Parse(response);
                Logger.Info(TAG, $"response:{response}, loginResponse:{loginResponse}");
                // A null response ends the login as failed; the parse above still runs on the null
                // response first.
                if (response == null)
                {
                    System.Diagnostics.Debugger.Break();
                    result = false;
                    break;
                }
                // The choice is made once, from the Initial state; for example, an empty stored
                // ApiKey sends the flow to PIN entry even if APP_KEY is set.
                if (loginResponse == ControllerLoginResponse.EnterAppKey && loginState == ControllerLoginState.Initial)
                {
                    if (string.IsNullOrEmpty(app_key) || string.IsNullOrEmpty(api_key))
                    {
                        loginState = ControllerLoginState.RequestingPin;
                    }
                    else
                    {
                        loginState = ControllerLoginState.RequestingAppKey;
                    }
                }
                else if (loginResponse == ControllerLoginResponse.EnterApiKey && loginState == ControllerLoginState.RequestingAppKey)
                {
                    loginState = ControllerLoginState.RequestingApiKey;
                }
                else if (loginResponse == ControllerLoginResponse.Failure)
                {
                    loginState = ControllerLoginState.Failure;
                }
                else if (loginResponse == ControllerLoginResponse.Success)
                {
                    loginState = ControllerLoginState.Success;
                }
                if (loginState == ControllerLoginState.Initial)
                {
                    // unexpected.
                    break;
                }
                // A rejected login clears the stored ApiKey, so the next connect to this bridge
                // takes the PIN path.
                if (loginState == ControllerLoginState.Failure)
                {
                    result = false;
                    bridge.ApiKey = null;
                    break;
                }
                if (loginState == ControllerLoginState.Success)
                {
                    result = true;
                    break;
                }
                var weNeedPin = false;
                switch (loginState)
                {
                    case ControllerLoginState.RequestingAppKey:
                        loginRequest = "APP_KEY=" + app_key;
                        weNeedPin = false;
                        break;
                    case ControllerLoginState.RequestingApiKey:
                        loginRequest = "API_KEY=" + api_key;
                        weNeedPin = false;
                        break;
                    case ControllerLoginState.RequestingPin:
                        // This empty request is replaced by the PIN request below before it is
                        // sent.
                        loginRequest = string.Empty;
                        weNeedPin = true;
                        break;
                }
                if (weNeedPin)
                {
                    var pin = await BridgeTools.DisplaySelmerelBoxAppPairingPinPrompt();
                    // An empty or dismissed PIN prompt ends the login as failed.
                    if (string.IsNullOrEmpty(pin))
                    {
                        result = false;
                        break;
                    }
                    loginRequest = "PIN=" + pin;
                }
            }
            return result;
        }

        /// <summary>
        /// Handles three cases. During a connect, it only cancels that connect. While a disconnect
        /// or unpair is running, it only logs. Otherwise it disconnects the current bridge, or,
        /// with no current bridge, stops the reconnector and any pending network connect. The
        /// offline preference is written first in every case.
        /// </summary>
        private async Task Disconnect2(bool offline)
        {
            Logger.Info(TAG, $"offline:{offline}");
            System.Threading.CancellationTokenSource cts = null;
            try
            {
                // Written before the busy checks, so the preference changes even when nothing else
                // happens.
                SetOffline(offline);
                if (_connectCts != null)
                {
                    BridgeData.Current.CurrentBridge?.OnBeginDisconnecting();
                    // Cancelling makes Connect2 catch OperationCanceledException and finish on its
                    // own path; _connectCts is cleared there, not here.
                    _connectCts.Cancel();
                }
                else if (_disconnectCts != null || _unpairCts != null)
                {
                    Logger.Warn(TAG, "busy");
                }
                else
                {
                    if (offline)
                    {
                        FirmwareBroadcaster.Current.Stop();
                    }
                    // The local copy records that this call owns _disconnectCts, so the finally
                    // block clears the field only when this call set it.
                    _disconnectCts = cts = new System.Threading.CancellationTokenSource();
                    if (BridgeData.Current.CurrentBridge == null)
                    {
                        _reconnector?.Stop();
                        BridgeConnector.CancelNetworkConnect();
                    }
                    else
                    {
                        var controller = GetController();
                        if (controller == null)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                        BridgeData.Current.CurrentBridge.OnBeginDisconnecting();
                        var result = await controller.Disconnect(_disconnectCts.Token);
                        Logger.Info(TAG, $"disconnected:{result}");
                        // Called without the offline argument, so cleanup ends with a Reconnect
                        // call.
                        OnControllerDisconnected();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
            }
            finally
            {
                if (cts != null)
                {
                    _disconnectCts = null;
                }
            }
        }

        /// <summary>
        /// Removes a bridge after confirmation. A Bluetooth bridge is unpaired through
        /// Admin.Unpair2 behind a progress popup, while simulated and non-Bluetooth bridges count
        /// as unpaired at once. On success, the last-connected preferences are cleared if they
        /// point at this bridge, and the stored list is updated.
        /// </summary>
        private async Task UnpairImpl(Bridge bridge)
        {
            Logger.Info(TAG, $"bridge:{bridge}");
            if (_connectCts != null || _disconnectCts != null || _unpairCts != null)
            {
                Logger.Warn(TAG, "busy");
                return;
            }
            try
            {
                _unpairCts = new System.Threading.CancellationTokenSource();
                // The paired state and the absence of a current bridge are expected here, but both
                // checks only break into a debugger.
                if (!bridge.Runtime.State.HasFlag(BridgeState.Paired))
                {
                    System.Diagnostics.Debugger.Break();
                }
                if (BridgeData.Current.CurrentBridge != null)
                {
                    System.Diagnostics.Debugger.Break();
                }
                bool result = false;
                if (!bridge.Simulation && bridge.CanBluetooth())
                {
                    var popup = new SelmerelProgressPopup { Message = Localization.Current.general_please_wait };
                    SelmerelNavigation.Current.ShowPopup(popup);
                    result = await Admin.Unpair2(bridge.BluetoothAddress);
                    popup.Close();
                }
                else
                {
                    result = true;
                }
                if (result)
                {
                    // Clearing these preferences also clears the current bridge, so the next start
                    // does not reconnect to the removed bridge.
                    if (bridge.Identifier.Equals(SelmerelPref.last_connected_id))
                    {
                        SelmerelPref.last_connected_id = "";
                        SelmerelPref.last_connected_name = "";
                        BridgeData.Current.CurrentBridge = null;
                    }
                    var isIOS = SystemInfo.Current.IsIOS;
                    // These bridges are dropped from storage directly; other Bluetooth bridges are
                    // refreshed from Admin's paired list instead.
                    if (bridge.Simulation || isIOS || !bridge.CanBluetooth())
                    {
                        _storage.ForgetBridge(bridge);
                        Save();
                    }
                    else
                    {
                        InvalidateMyBridges();
                    }
                    OnChanged();
                }
                else
                {
                    // Reached when Admin.Unpair2 returns false.
                    await DisplayUnpairUnsupported();
                }
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
            }
            finally
            {
                _unpairCts = null;
            }
        }

        public IEnumerable<BridgeViewModel> GetBridges() => _storage.GetBridges();

        public BridgeViewModel GetBridgeByName(string name)
        {
            // Looks the bridge up through _storage cast to BridgeCollection.
            return ((BridgeCollection)_storage).GetByName(name);
        }

        public BridgeViewModel GetBridgeById(string id)
        {
            return ((BridgeCollection)_storage).GetById(id);
        }

        /// <summary>
        /// The new bridge is persisted to preferences right away.
        /// </summary>
        public void AddWifiBridge(string networkAddress)
        {
            _storage.AddWifiBridge(networkAddress);
            Save();
        }
        
        /// <summary>
        /// Copies the init reply onto the current bridge; if no bridge is selected, the reply is
        /// dropped.
        /// </summary>
        private void ProcessInitResult(uint uuid, InitResult result)
        {
            if (BridgeData.Current.CurrentBridge == null) { return; }
            Logger.Info(TAG, $"uuid:{uuid}, api key set:{!string.IsNullOrEmpty(result.ApiKey)}");
            var r = BridgeData.Current.CurrentBridge;
            r.Runtime.Esp32Uuid = uuid;
            r.Runtime.WifiStatus = result.WifiStatus;
            r.Runtime.NodeStatus = result.NodeStatus;
            r.ApiKey = result.ApiKey;
        }
        /// <summary>
        /// Reads CurrentBridge without a null check, so a bridge must be selected when battery info
        /// arrives.
        /// </summary>
        public void OnBridgeBatteryInfoReceived(int batteryLevel, bool isCharging)
        {
            bool isBox8 = BridgeData.Current.CurrentBridge.Runtime.ProdKey.ProdId == 46;
            var batteryUpdateData = new BatteryUpdateData(false, isCharging, batteryLevel, isBox8);
            BridgeData.Current.CurrentBridge.Runtime.BatteryUpdate = batteryUpdateData;
        }
        /// <summary>
        /// On the first call it builds the controllers, Admin and storage, wiring each of them to
        /// this client. On every call it then refreshes paired bridges when Bluetooth allows it,
        /// and starts the reconnector unless already connected. With withPause true it waits 7 s
        /// before reconnecting.
        /// </summary>
        public async void OnStartCore(bool withPause)
        {
            Logger.Info(TAG, $"IsInitialized:{IsInitialized}, BridgeData.Current.IsConnected:{BridgeData.Current.IsConnected}");
            
            if (!IsInitialized)
            {
                ControllerWeb = new WifiController();
                ControllerSim = new SimController();

                // Virtual devices use SimBluetoothAdmin and get no Classic or LE controllers.
                if (SystemInfo.Current.VirtualDevice)
                {
                    Admin = new SimBluetoothAdmin();
                }
                else
                {
                    var connectionFactory = SelmerelContainer.Current.Resolve<IConnectionFactory>();

                    ControllerLe = connectionFactory.CreateController(ControllerType.LE);
                    ControllerClassic = connectionFactory.CreateController(ControllerType.Classic);
                    Admin = SelmerelContainer.Current.Resolve<IBluetoothAdmin>();
                }
                Admin.Init(this, BluetoothAdminContext.CreateForBridge());
                ControllerWeb.Init(this);
                ControllerSim.Init(this);
                ControllerClassic?.Init(this);
                ControllerLe?.Init(this);
                _storage = new BridgeStorageCollection();
                // Restores the bridge list saved by Save, together with the last-connected id and
                // name written after a successful connect.
                _storage.Load(SelmerelPref.paired_devices, SelmerelPref.last_connected_id, SelmerelPref.last_connected_name);
            }
            {
                // iOS skips the check and is treated as enabled; elsewhere the check runs with
                // feedback false, so it shows no prompts.
                var isIOS = SystemInfo.Current.IsIOS;
                bool bluetoothOnAndPermitted = true;
                if (!isIOS)
                {
                    bluetoothOnAndPermitted = await CheckBluetoothStatus(false);
                }
                if (bluetoothOnAndPermitted)
                {
                    InvalidateMyBridges();
                }
            }
            // An active connection makes this a refresh only; no reconnect is started.
            if (BridgeData.Current.IsConnected) { return; }
            if (withPause)
            {
                await Task.Delay(7000);
            }
            Reconnect();
        }

        /// <summary>
        /// Syncs storage with the adapter's paired list and persists the result.
        /// </summary>
        private void InvalidateMyBridges()
        {
            var list = Admin.GetPairedBridges();
            _storage.InvalidateMyBridges(list);
            Save();
        }
        
        /// <summary>
        /// Applies a bridge's saved radio pin before making it current. For example, a saved pin of
        /// 1234 with a preference of 5678 sets the pin to 1234 and deletes all lights; a saved pin
        /// of 0, or one equal to the preference, changes nothing.
        /// </summary>
        private void SelectBridge(Bridge bridge)
        {
            Logger.Info(TAG);
            if (bridge.SaveRadioPin)
            {
                if (bridge.SavedRadioPin != 0 && bridge.SavedRadioPin != SelmerelPref.sp_radiopin)
                {
                    CoreService.Current.SetRadioPin_FromSelectBridge(bridge.SavedRadioPin);
                    DataService.Instance.DeleteAllLights();
                }
            }
            BridgeData.Current.CurrentBridge = bridge;
        }

        public void UpdateCurrentBridgeRadioPin(int pin)
        {
            Logger.Info(TAG, $"pin:{pin}");
            if (!BridgeData.Current.IsConnected) { return; }
            // Stores the pin only for bridges that keep a radio pin and only when it changed, so
            // SelectBridge can reapply it on the next connect.
            if (BridgeData.Current.CurrentBridge.SaveRadioPin && BridgeData.Current.CurrentBridge.SavedRadioPin != pin)
            {
                BridgeData.Current.CurrentBridge.SavedRadioPin = pin;
                Save();
            }
        }

        /// <summary>
        /// Public entry point for connects. A user-started connect stops the reconnector and sets
        /// offline mode, and OnControllerConnected clears offline mode again on success.
        /// </summary>
        public async void Connect(Bridge bridge)
        {
            Logger.Info(TAG, $"bridge:{bridge}");

            if (!SelmerelMainThread.IsMainThread)
            {
                System.Diagnostics.Debugger.Break();
            }

            if (bridge.Runtime.ConnectSource == BridgeConnectSource.User)
            {
                _reconnector.Stop();
                SetOffline(true);
            }
            await Connect2(bridge);
        }

        /// <summary>
        /// The message is only logged.
        /// </summary>
        public async Task Disconnect(bool offline = false, string message = null)
        {
            Logger.Info(TAG, $"offline:{offline}, message:{message}");
            await Disconnect2(offline);
        }

        private async Task DisplayUnpairUnsupported()
        {
            await SelmerelNavigation.Current.DisplayAlert(LocalizationTodo.DevTODO("Please use device Bluetooth settings to remove bonding for this BTB"));
        }
        
        private async Task DisplayBridgeConnectFailed(string name, ProductKey key)
        {
            // The addendum text is added only for light products; for others the hint is empty.
            var hint = ProductId.IsLight(key) ? Localization.Current.sidebar_connect_failed_btb_addendum : "";
            var message = string.Format(Localization.Current.sidebar_connect_failed, name, hint);
            await SelmerelNavigation.Current.DisplayAlert(message);
        }

        /// <summary>
        /// Unpairs only after ConfirmUnpair returns true.
        /// </summary>
        public async void Unpair(Bridge bridge)
        {
            Logger.Info(TAG);

            if (!await ConfirmUnpair(bridge))
            {
                return;
            }

            await DisconnectAndUnpair(bridge);
        }

        /// <summary>
        /// For real Bluetooth bridges, it first requires that the bridge is paired (a throwing
        /// check counts as not paired) and that unpairing is supported, with isPaired reused for
        /// the second answer. The user then confirms. Simulated and non-Bluetooth bridges go
        /// straight to the confirmation.
        /// </summary>
        public async Task<bool> ConfirmUnpair(Bridge bridge)
        {
            Logger.Info(TAG);
            if (bridge.CanBluetooth() && !bridge.Simulation)
            {
                bool isPaired = false;
                try
                {
                    isPaired = Admin.IsPaired(bridge.BluetoothAddress);
                }
                catch (Exception e)
                {
                    Logger.Error(TAG, e);
                }
                if (!isPaired)
                {
                    Logger.Error(TAG, bridge.Name + " is not paired");
                    return false;
                }
                isPaired = Admin.IsUnpairSupported();
                if (!isPaired)
                {
                    await DisplayUnpairUnsupported();
                    return false;
                }
            }
            return await SelmerelNavigation.Current.DisplayConfirmationAlert();
        }

        public async Task DisconnectAndUnpair(Bridge bridge)
        {
            // A connecting or connected bridge is taken offline first, so that the disconnect
            // cleanup clears the current bridge before UnpairImpl checks it.
            if (bridge.Runtime.State.HasFlag(BridgeState.Connecting) || bridge.Runtime.State.HasFlag(BridgeState.Connected))
            {
                await Disconnect2(true);
            }

            await UnpairImpl(bridge);
        }

        /// <summary>
        /// Platform callbacks can arrive on any thread, so the call re-posts itself to the main
        /// thread. A pending EnableBluetooth request takes the result and suppresses the usual
        /// reconnect or disconnect.
        /// </summary>
        public void OnControllerAdapterStateChanged(bool on)
        {
            if (!SelmerelMainThread.IsMainThread)
            {
                SelmerelMainThread.EnsureInvokeOnMainThread(() =>
                {
                    OnControllerAdapterStateChanged(on);
                });
                return;
            }
            Logger.Info(TAG, $"on:{on}");
            if (_enableBluetoothTcs != null)
            {
                _enableBluetoothTcs.SetResult(on);
                _enableBluetoothTcs = null;
                return;
            }

            if (on)
            {
                Reconnect();
            }
            else
            {
                // The returned task is not awaited; turning the adapter off triggers a disconnect
                // that is not offline.
                Disconnect(false);
            }
        }

        private bool IsBluetoothEnabled()
        {
            var enabled = Admin.IsBluetoothEnabled();
            Logger.Info(TAG, $"result:{enabled}");
            return enabled;
        }
        
        /// <summary>
        /// Set by EnableBluetooth and completed by the next adapter-state callback, whether it
        /// arrives before or after CheckBluetoothStatus times out.
        /// </summary>
        private System.Threading.Tasks.TaskCompletionSource<bool> _enableBluetoothTcs;

        private System.Threading.Tasks.Task<bool> EnableBluetooth()
        {
            _enableBluetoothTcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
            Admin.EnableBluetooth();
            return _enableBluetoothTcs.Task;
        }

        /// <summary>
        /// Returns true only when all required permissions are granted and the adapter is on;
        /// Android also needs the connect and location permissions. With feedback, non-Android
        /// platforms get an alert, while Android asks to enable Bluetooth and waits up to 10 s for
        /// the adapter callback.
        /// </summary>
        public async Task<bool> CheckBluetoothStatus(bool feedback)
        {
            var isAndroid = SystemInfo.Current.IsAndroid;
            Logger.Info(TAG, "android:" + isAndroid);

            bool permissionCheckPuBt = true, permissionCheckPrBtAd = true, permissionLocation = true;

            permissionCheckPuBt = await PermissionChecker.Check(SelmerelPermission.Bluetooth, feedback);

            if (isAndroid)
            {
                permissionCheckPrBtAd = await PermissionChecker.Check(SelmerelPermission.BluetoothConnect, feedback);
                permissionLocation = await PermissionChecker.Check(SelmerelPermission.Location, feedback);
            }
            Logger.Info(TAG, $"b:{permissionCheckPuBt}, ba:{permissionCheckPrBtAd}, l:{permissionLocation}");
            bool result = permissionCheckPuBt && permissionCheckPrBtAd && permissionLocation;
            if (!result)
            {
                return false;
            }
            var enabled = IsBluetoothEnabled();
            Logger.Info(TAG, $"enabled:{enabled}");
            if (enabled) { return true; }
            if (!feedback) { return false; }
            if (!isAndroid)
            {
                var message = LocalizationTodo.bluetooth_interface_is_disabled_or_permission_to_it_not_granted;
                await SelmerelNavigation.Current.DisplayAlert(message);
                return false;
            }
            var enableConfirmation = await SelmerelNavigation.Current.DisplayConfirmationAlert(Localization.Current.connection_bluetooth_disabled);
            Logger.Info(TAG, $"enableConfirmation:{enableConfirmation}");
            if (!enableConfirmation) { return false; }
            var popup = new SelmerelProgressPopup { Message = LocalizationTodo.enabling_bluetooth_interface };
            SelmerelNavigation.Current.ShowPopup(popup);
            var enableTask = EnableBluetooth();
            var timeoutTask = Task.Delay(10 * 1000);
            var task = await Task.WhenAny(enableTask, timeoutTask);
            popup.Close();
            // On timeout, enabled stays false and _enableBluetoothTcs stays set, so the next
            // adapter callback completes that task instead of reconnecting.
            if (task == enableTask)
            {
                enabled = enableTask.Result;
                Logger.Info(TAG, $"EnableBluetooth finished. enabled:{enabled}");
            }
            else
            {
                Logger.Info(TAG, "EnableBluetooth timeout");
            }
            if (!enabled)
            {
                await SelmerelNavigation.Current.DisplayAlert(LocalizationTodo.failed_to_enable_bluetooth_interface);
            }
            return enabled;
        }

        public void Send(string request) // without \n!
        {
            if (BridgeData.Current.CurrentBridge == null) { return; }
            var controller = GetController();
            byte[] bytes;
            // Bluetooth controllers get a trailing newline and the BinModeHelper telegram
            // encoding; others get raw UTF-8. For example, "ping" is sent as
            // EncodeTelegram("ping\n") over Bluetooth and as the four bytes of "ping" over Wifi.
            if (controller is ControllerBluetooth)
            {
                request += "\n";
                bytes = BinModeHelper.EncodeTelegram(request);
            }
            else
            {
                bytes = Encoding.UTF8.GetBytes(request);
            }
            controller.Send(bytes);
        }

        public async Task UploadSpecificVersion(FirmwareVersion version)
        {
            Logger.Info(TAG);
            await _bridgeHelper.UploadSpecificVersion(version);
        }
        
        public FirmwareVersion GetBridgeLatestVersionForAutoUpdate()
        {
            Logger.Info(TAG);
            return BridgeUpdateTools.GetLatestVersionForAutoUpdate();
        }

        public async Task ResumeUpdate()
        {
            Logger.Info(TAG);
            await _bridgeHelper.ResumeUpdate();
        }

        /// <summary>
        /// Moves the state to ReadyForOnline, runs both prompts in order, then sets Online.
        /// </summary>
        public async void GoOnline()
        {
            Logger.Info(TAG);
            CoreService.Current.SetState(CoreServiceState.ReadyForOnline);
            await RadioPinWarning();
            await AskUserToSwitchToWifi();
            CoreService.Current.SetState(CoreServiceState.Online);
        }

        /// <summary>
        /// Offers Wifi only when all of these hold: the bridge supports Wifi, it last connected
        /// some other way, it is configured in client mode, and the phone reports no current
        /// network. The prompt appears when the reminder is due or the dev flag is set; declining
        /// postpones it by one day.
        /// </summary>
        private async Task AskUserToSwitchToWifi()
        {
            Logger.Info(TAG);
            try
            {
                var bridge = BridgeData.Current.CurrentBridge;
                if (!bridge.CanWifi()) return;
                if (bridge.LastConnectionMethod == BridgeConnectionMethod.Wifi) return;
                if (bridge.Runtime.WifiStatus.GetConfiguredMode() != WifiMode.Client) return;
                var network = await WifiNativeTools.GetCurrentNetwork(System.Threading.CancellationToken.None);
                if (network != null) return;
                var feedback = false;
                var remind = Reminder.Check(bridge.Reminder);
                if (AppFeatures.Dev.IgnoreWifiReminder || remind)
                {
                    feedback = await SelmerelNavigation.Current.DisplayConfirmationAlert(LocalizationTodo.TODO("Your SelmerelBox supports a Wifi connection. In some scenarios this will be more stable than Bluetooth. Do you want to switch to Wifi?"));
                    if (!feedback)
                    {
                        bridge.Reminder = Reminder.Remind(TimeSpan.FromDays(1));
                    }
                }
                if (!feedback) return;
                // Accepting disconnects and switches the connection method.
                await BridgeConnector.DisconnectAndSwitchConnectionMethod(true);
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
            }
        }

        private async Task RadioPinWarning()
        {
            Logger.Info(TAG);
            var reconnectCount = _reconnector.ReconnectTryCountLast;
            // Warns about a zero radio pin only when the last reconnect count is zero.
            if (SelmerelPref.sp_radiopin == 0 && reconnectCount == 0)
            {
                var message = Localization.Current.sidebar_connect_radio_pin_zero;
                await SelmerelNavigation.Current.DisplayAlert(message);
            }
        }
        
        /// <summary>
        /// Serialises storage into paired_devices, which OnStartCore reads back.
        /// </summary>
        public void Save()
        {
            SelmerelPref.paired_devices = _storage.Save();
        }
        
        private void OnControllerConnected()
        {
            Logger.Info(TAG);
            // Auto BPM stays off when the user disabled it or when the connected bridge is not a
            // box.
            TapSyncHelper.NoAutoBpm = SelmerelPref.no_auto_bpm || !BridgeData.Current.IsBox();
            _reconnector.Reset();
            SetOffline(false);
            OnChanged();
            DataService.Instance.OnControllerConnected();
        }
        
        /// <summary>
        /// Shared cleanup after any disconnect. Under the lock it resolves the bridge (the argument
        /// or the current bridge), closes its controller while ignoring errors, and clears the
        /// current bridge and its battery data, even when a different bridge was passed. It then
        /// resets the bridge's runtime state and moves CoreService to VersionReceived and then
        /// Offline. Finally it either reconnects or, when offline, shows a failure alert and
        /// refreshes the paired list.
        /// </summary>
        private void OnControllerDisconnected(Bridge bridge = null, bool offline = false)
        {
            try
            {
                Logger.Info(TAG);
                if (!SelmerelMainThread.IsMainThread)
                {
                    System.Diagnostics.Debugger.Break();
                }
                string name;
                ProductKey key;
                lock (_locker)
                {
                    if (bridge == null)
                    {
                        bridge = BridgeData.Current.CurrentBridge;
                    }
                    if (bridge != null)
                    {
                        var controller = GetController(bridge);
                        try
                        {
                            controller?.Close();
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                    if (BridgeData.Current.CurrentBridge != null)
                    {
                        BridgeData.Current.CurrentBridge.Runtime.BatteryUpdate = null;
                        BridgeData.Current.CurrentBridge = null;
                    }
                }

                // With no bridge there is nothing to notify, and no reconnect is started.
                if (bridge == null) { return; }
                name = bridge.Name;
                key = bridge.Runtime.ProdKey;
                bridge.OnEndDisconnecting();
                bridge.Runtime.Esp32Uuid = 0;

                _bridgeHelper.OnDisconnected();

                bridge.OnDisconnected();

                CoreService.Current.SetState(CoreServiceState.VersionReceived);
                CoreService.Current.SetState(CoreServiceState.Offline);

                OnChanged();
                DataService.Instance.OnControllerDisconnected();
                // Restores the auto BPM flag to the plain preference now that no box is attached.
                TapSyncHelper.NoAutoBpm = SelmerelPref.no_auto_bpm;
                if (offline)
                {
                    SetOffline(true);
                    // Not awaited; the alert runs while cleanup continues.
                    DisplayBridgeConnectFailed(name, key);
                    InvalidateMyBridges();
                }
                else
                {
                    Reconnect();
                }
            }
            catch (Exception e)
            {
                Tiamat.ShitHappens(e);
            }
        }

        public void Reconnect()
        {
            Logger.Info(TAG);
            // Must be called on the main thread.
            SelmerelMainThread.AssertInvokeOnMainThread();
            _reconnector.Start();
        }

        public void SetOffline(bool offline)
        {
            Logger.Info(TAG, $"offline:{offline}");
            // Persisted; Connect2 reads it to decide whether to reset the request queue.
            SelmerelPref.offline_mode = offline;
        }

        public void OnRebooting()
        {
            Logger.Info(TAG);
            _reconnector.OnRebooting();
        }

        public void ResetLastConnectionMethod()
        {
            Logger.Info(TAG);
            // Clears the current bridge's preferred connection method; with no current bridge,
            // only storage is saved.
            BridgeData.Current.CurrentBridge?.SetLastConnectionMethod(BridgeConnectionMethod.None);
            _storage.Save();
        }

        public void OnResponse(string response)
        {
            CoreService.Current.OnResponse(response);
        }

        public void OnPeripheralDisconnected(bool offline)
        {
            Logger.Info(TAG, $"offline:{offline}");
            // Aborts any in-flight connect first; the cleanup is then queued on the main thread
            // with the given offline flag.
            _connectCts?.Cancel();
            SelmerelMainThread.BeginInvokeOnMainThread(() =>
            {
                OnControllerDisconnected(null, offline);
            });
        }
    }
}
