/*
 * Drives communication with a connected bridge. Outgoing BoxCommands go through a
 * CoreServiceQueue, raw strings go straight to the static IBridgeService, and incoming XML arrives
 * through OnResponse. Each parsed response is first offered to any Async_Send* call waiting under
 * a param key; only unclaimed responses are dispatched per param into the status, info and
 * tap-sync handlers. SetState moves the service through its connection states, starting and
 * stopping the informer and background broadcasters, and on going offline it cancels every pending
 * async request. Program, scene and delayed-release sends turn IProgram data into BoxCommands and
 * remember the last full command and program for later diffing and reuse. Init must run once
 * before Current is used, because it also supplies the bridge service that every raw send relies
 * on.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Selmerel;


namespace JaldaLin
    {
    public class CoreService
        {
        /// <summary>
        /// Maps a param key to the AsyncRequest waiting for a response carrying that key. Entries
        /// exist only for the duration of an Async_Send* call, because each call unregisters in its
        /// finally block.
        /// </summary>
        private AsyncRequestRegistry _async_requests;
        private const string TAG = "CoreService/CoreService";
        public static CoreService Current;
        private static IBridgeService _bridgeService;
        /// <summary>
        /// While true, OnResponse hands raw XML to DebugResponse and returns before any parsing or
        /// queue processing, so nothing is acknowledged or dispatched.
        /// </summary>
        public bool CommandDebuggerActive;
        private Timer _transmitReleaseTimer;
        private ICoreServiceInformer _informer;
        /// <summary>
        /// A clone of the program scheduled for delayed release. It is null when no release is
        /// pending or once the timer has fired, and IsDelayedReleaseDone relies on that.
        /// </summary>
        private IProgram _transmitReleaseProgram;
        private CoreServiceQueue _requestQueue;
        /// <summary>
        /// Environment.TickCount value at which the pending release is due. Like TickCount, it can
        /// wrap, so it is only compared by subtraction.
        /// </summary>
        private int _releaseTimerStopTimestamp;
        /// <summary>
        /// The last full, unfiltered command sent for a program. SendProgramFromEditor diffs the
        /// next command against it when sendFull is false.
        /// </summary>
        private BoxCommand _cache;
        /// <summary>
        /// A clone of the last program sent. GetCachedProgram hands out further clones so callers
        /// cannot alter it.
        /// </summary>
        private IProgram _lastProgram;
        public bool HighPriority;
        private CoreServiceStatus _status;

        #region CoreService_Async

        void Async_Init()
            {
            // Must exist before any Async_Send* call or SetState, since both touch the registry;
            // the constructor calls this last.
            _async_requests = new AsyncRequestRegistry();
            }

        public async Task<CoreServiceResponse> Async_SendRawString(int param, string s, CancellationTokenSource cts, int timeout)
            {
            CoreServiceResponse response = null;

            // The request is registered before the string is sent, so a fast response cannot
            // arrive while nothing is waiting for it.
            AsyncRequest request = new AsyncRequest(cts);
            _async_requests.Register(param, request);
            Logger.Info(TAG, $"param:{param}, s:{s}");

            try
                {
                // The task is captured before sending because Async_OnProcessResponse may complete
                // it on another path as soon as the bridge answers.
                var tcs_task = request.TCS.Task;
                SendRawString(s);

                // Whichever finishes first wins. Cancelling the token ends the delay early, which
                // is how Async_OnSetState aborts this wait when the service goes offline.
                await Task.WhenAny(tcs_task, Task.Delay(timeout, cts.Token));

                // Cancellation is checked before completion, so a response that arrives together
                // with a cancel still ends in TaskCanceledException.
                if (cts.Token.IsCancellationRequested)
                    throw new TaskCanceledException();

                if (tcs_task.IsCompleted)
                    {
                    response = tcs_task.Result;
                    return response;
                    }

                // Reached when the delay elapsed first; the caller gets a TimeoutException rather
                // than null.
                throw new TimeoutException();
                }
            catch (Exception)
                {
                throw;
                }
            finally
                {
                // Unregistering in finally frees the param key whether the call succeeded, timed
                // out or was cancelled, so a late response falls through to normal processing.
                _async_requests.UnRegister(param);
                }
            }

        #region Commands

        /// <summary>
        /// Unlike Async_SendRawString, this returns null on timeout or cancellation and only
        /// rethrows other exceptions. A negative timeout waits for the response with no time limit.
        /// </summary>
        public async Task<CoreServiceResponse> Async_SendCommand(int param, BoxCommand command, CancellationTokenSource cts,
                int timeout = 1500)
            {
            try
                {
                var request = new AsyncRequest(cts);
                _async_requests.Register(param, request);

                try
                    {
                    var tcs_task = request.TCS.Task;
                    // SendCommand only queues the command, so the timeout also covers the time the
                    // command spends waiting in _requestQueue.
                    SendCommand(command);

                    if (timeout >= 0)
                        await Task.WhenAny(tcs_task, Task.Delay(timeout, cts.Token));
                    else
                        await tcs_task;

                    if (cts.Token.IsCancellationRequested)
                        {
                        Logger.Info(TAG, "1. canceled");
                        throw new TaskCanceledException();
                        }

                    if (tcs_task.IsCompleted)
                        return tcs_task.Result;
                    }
                finally
                    {
                    _async_requests.UnRegister(param);
                    }

                // Reached only when the delay won and the token was not cancelled; the method then
                // falls through to return null.
                Logger.Info(TAG, "timeout");
                }
            catch (TaskCanceledException)
                {
                }
            catch (Exception e)
                {
                Logger.Warn(TAG, e, "");
                throw;
                }

            return null;
            }

        public bool Async_OnProcessResponse(CoreServiceResponse response)
            {
            Logger.Info(TAG, $"response:{response}");
            // The registry decides which waiting request, if any, this response answers.
            var request = _async_requests.Get(response);

            // Returning false lets ProcessResponse dispatch each item through ProcessResponseParam
            // instead.
            if (request == null)
                return false;

            // TrySetResult fails if the task was already completed, for example by an earlier
            // response for the same request; the debugger break flags that case.
            if (!request.TCS.TrySetResult(response))
                Debugger.Break();

            // Returning true means ProcessResponse skips per-param handling, so the awaiting
            // caller must apply any values it needs itself, as SendInitCommandsAsync does with
            // param 1000.
            return true;
            }

        #endregion Commands

        private void Async_OnSetState()
            {
            // Only the transition into Offline cancels the pending requests, which wakes every
            // Async_Send* wait through its token.
            if (State == CoreServiceState.Offline)
                {
                var async_requests = _async_requests.GetAll();

                foreach (var async_request in async_requests)
                    {
                    async_request.CTS.Cancel();
                    }
                }
            }

        #endregion // CoreService_Async


        public static void Init(IBridgeService bridgeService)
            {
            // The bridge service is stored before the instance is built, because Current's sends
            // go through this static field.
            _bridgeService = bridgeService;

            // A second Init breaks into the debugger but still replaces Current, so earlier
            // references keep pointing at the old instance.
            if (Current != null)
                Debugger.Break();

            Current = new CoreService();
            // The uploaders receive the new instance directly rather than reading Current later.
            Current.PeripheralUploader = new PeripheralFirmwareUploader(Current);
            Current.LightsUpdaterLegacy = new LightsFirmwareUpdaterLegacy(Current);
            Current.LightsUpdater = new LightsFirmwareUpdater(Current);
            }

        public CoreServiceState State { get; private set; }

        public PeripheralFirmwareUploader PeripheralUploader { get; private set; }

        public LightsFirmwareUpdaterLegacy LightsUpdaterLegacy { get; private set; }

        public LightsFirmwareUpdater LightsUpdater { get; private set; }

        /// <summary>
        /// Number of requests still held in the queue.
        /// </summary>
        public int RequestQueueCount() => _requestQueue.Count();

        public FirmwareVersion FirmwareVersion
            {
            // The value lives in BridgeData.Current, so it is shared with everything else reading
            // that bridge data, not held per CoreService.
            get => BridgeData.Current.FirmwareVersion;
            set => BridgeData.Current.FirmwareVersion = value;
            }

        public event Action<string> DebugResponse;

        private CoreService()
            {
            Logger.Info(TAG, "");
            // A new instance starts Offline, so the first SetState to any other state counts as a
            // change.
            State = CoreServiceState.Offline;
            _requestQueue = new CoreServiceQueue(this);
            _informer = new CoreServiceInformerAsync();
            Status_OnInit();
            // This constructor form leaves the timer disabled; it fires only after
            // StartReleaseTimer calls Change.
            _transmitReleaseTimer = new Timer(TransmitReleaseTimerHandler);
            FirmwareVersion = new FirmwareVersion();
            Async_Init();
            }

        public void ClearCache()
            {
            // After this, GetCachedProgram returns a default program and the next
            // SendProgramFromEditor sends its full command.
            _lastProgram = null;
            _cache = null;
            }

        public void SetState(CoreServiceState state)
            {
            Logger.Info(TAG, $"{State} >>> {state}");

            // Repeating the current state does nothing: there are no worker restarts and no
            // messages.
            if (state == State)
                return;

            // Null means the online flag did not change. For example, Online to Offline yields
            // false, Initializing to Online yields true, and Initializing to VersionReceived
            // yields null, so no OnlineState message is sent.
            bool? online = null;

            if (State == CoreServiceState.Online)
                online = false;

            State = state;

            if (State == CoreServiceState.Online)
                online = true;

            // Written before the per-state actions, so workers started below already see the new
            // online flag.
            SystemInfo.Current.IsOnline = State == CoreServiceState.Online;

            if (state == CoreServiceState.Initializing)
                {
                // Firmware version and standby flags are invalidated so values from a previous
                // connection are not reused while initializing.
                FirmwareVersion.SetInvalid();
                PowerSchemePref.StandbyOffValid = false;
                PowerSchemePref.StandbyOnValid = false;
                }
            else if (state == CoreServiceState.ReadyForOnline)
                StartInformerBackgroundWorker();
            else if (state == CoreServiceState.Online)
                StartBackgroundWorkers();
            else if (state == CoreServiceState.VersionReceived)
                StopBackgroundWorkers();
            else if (state == CoreServiceState.Offline)
                {
                // Leaving the queue before cancelling async requests means their callers see
                // cancellation rather than a queued retry.
                _requestQueue.Offline();
                FirmwareVersion.SetInvalid();
                Status_OnOfflineState();
                }

            // Runs for every real transition but acts only when the new state is Offline.
            Async_OnSetState();

            if (online != null)
                SelmerelMessaging.Current.Send(new Messages.OnlineState((bool) online));
            }

        public IProgram GetCachedProgram()
            {
            // A clone is returned so the caller can edit it without changing _lastProgram.
            if (_lastProgram != null)
                return DataService.CreateClonedProgram(_lastProgram, false);

            // With no program sent yet, or after ClearCache, the caller gets a fresh program with
            // default values.
            var program = ProgramEntity.Create();
            program.SetDefaultValues();

            return program;
            }

        /// <summary>
        /// Builds one copy of the command per uuid, each with a param 603 value and a target for
        /// that uuid, and sends the copies as one batch.
        /// </summary>
        public void SendCommandForLights(IEnumerable<long> uuids, BoxCommand command)
            {
            var batch = new List<BoxCommand>();

            foreach (var uuid in uuids)
                {
                // Each uuid gets its own copy, so adding params and targets never changes the
                // caller's command.
                var _command = new BoxCommand(command);

                if (_command.Params.ContainsKey(611))
                    Debugger.Break();

                if (_command.IsNoTargetCommand)
                    Debugger.Break();

                // The formatted values are "0E" for params 2060 or 24, "0D" for 601, and "01"
                // otherwise. Commands that have param 611 or no target get no 603.
                if (_command.Params.ContainsKey(2060)
                        || _command.Params.ContainsKey(24))
                    _command.AddParam(603, $"{14:X2}");
                else if (_command.Params.ContainsKey(601))
                    _command.AddParam(603, $"{13:X2}");
                else if (!_command.Params.ContainsKey(611)
                         && !_command.IsNoTargetCommand)
                    _command.AddParam(603, $"{1:X2}");

                if (!_command.IsNoTargetCommand)
                    {
                    var target = TargetFactory.Create(uuid);
                    _command.AddTarget(target);
                    }

                batch.Add(_command);
                }

            // Zero or one command goes through SendCommandsBatch, where an empty batch is ignored;
            // two or more go through MultiUuidSenderAsync.
            if (batch.Count < 2)
                SendCommandsBatch(batch);
            else
                MultiUuidSenderAsync.SendCommands(batch);

            AckReceiver.Current.FastMode();
            }

        #region CoreService_Init

        /// <summary>
        /// Assembles the first command sent on connect; which params it carries depends on the
        /// bridge type, the bin flag and stored preferences.
        /// </summary>
        private BoxCommand CreateInitCommand(bool bin)
            {
            var override_flx = 0;

            Logger.Info(TAG, $"bin:{bin}");

            var is_light = BridgeData.Current.IsLight();
            var is_wifi = BridgeData.Current.IsArtWifi();
            var dev = SystemInfo.Current.DeveloperMode;

            // No target and SendToFront, which SendCommand copies onto the queued request.
            var init_command = new BoxCommand
                {
                IsNoTargetCommand = true,
                SendToFront = true
                };

            // override_flx is always 0 here, so this always yields 2147470331.
            int radio_bridge_features = override_flx != 0
                    ? 1169
                    : 2147470331;

            int radio_region = (int) SelmerelPref.sp_rf_region;
            int talkback = IsTalkbackEnabled ? 1 : 0;

            int radio_pin = SelmerelPref.sp_radiopin;
            var app_key = Wifi.APP_KEY;

            init_command.AddParam(2015, radio_bridge_features);
            init_command.AddParam(1002, (string) null);
            init_command.AddParam(1000, 0);
            init_command.AddParam(2004, 1);
            init_command.AddParam(2031, radio_region);
            init_command.AddParam(2006, talkback);
            // The stored radio pin goes out with every init; SendRadioPinCommand sends it
            // separately when it changes later.
            init_command.AddParam(63, radio_pin);

            if (is_wifi)
                {
                init_command.AddParam(2909, (string) null);
                init_command.AddParam(2903, app_key);
                init_command.AddParam(2922, (string) null);
                }

            if (is_light)
                init_command.AddParam(130, (string) null);
            else
                init_command.AddParam(1500, 0);

            // Param 0 is added only when bin is true; when bin is false it is left out rather than
            // sent as 0.
            if (bin)
                init_command.AddParam(0, 1);

            Logger.Info(TAG, $"command:{init_command}");
            return init_command;
            }

        /// <summary>
        /// Sends the init command and waits up to 5000 ms for the answer registered under param
        /// 1002. Any failure, including timeout, cancellation or an invalid version, is logged and
        /// ends in a null result.
        /// </summary>
        public async Task<InitResult> SendInitCommandsAsync(bool binModeDisable)
            {
            Logger.Info(TAG, $"binModeDisable:{binModeDisable}");

            try
                {
                var is_serial = BridgeData.Current.CurrentBridge.Runtime.ConnectionMethod == BridgeConnectionMethod.COM_PORT;

                // Bin mode is requested only over a COM port connection, and then only if the
                // caller did not disable it.
                var bin = is_serial && !binModeDisable;

                Logger.Info(TAG, $"bin:{bin}");

                var init_command = CreateInitCommand(bin);

                var cts = new CancellationTokenSource();

                // Because this caller is awaiting under 1002, the response is claimed by
                // Async_OnProcessResponse and never reaches ProcessResponseParam.
                var response =
                        await Async_SendCommand(1002, init_command, cts, 5000);

                var rflink_1000 = response.Get(1000);
                var versionString = response.Get(1002);
                var dmaAddress_1500 = response.Get(1500);

                var talkback_2006 = response.Get(2006);
                var radio_2004 = response.Get(2004);
                var radio_region_2031 = response.Get(2031);

                var wifiStatus_2909 = response.Get(2909);
                var nodeStatus_2922 = response.Get(2922);
                var rev_to_app_2903 = response.Get(2903);

                Logger.Info(TAG, $"versionString:{versionString}");

                // The version string from param 1002 decides success; an invalid version is thrown
                // and caught below, so the method returns null.
                var fw = new FirmwareVersion(versionString);

                if (!fw.Valid)
                    throw new Exception("Invalid version");

                // The bin mode flag is set only after a valid version arrives, so a failed init
                // leaves BinModeHelper unchanged.
                BinModeHelper.Enabled = bin;

                // Param 1000 is applied by hand because the async path bypasses per-param
                // dispatch.
                Info2_OnResponse(null, null, rflink_1000);

                // A missing or empty param 2909 gives a default status rather than a parse
                // attempt; param 2922 is handled the same way.
                var wifi_status = string.IsNullOrEmpty(wifiStatus_2909)
                        ? new wifi_status_for_app_t()
                        : WifiInterop.ParseWifiStatus(wifiStatus_2909);

                var node_status = string.IsNullOrEmpty(nodeStatus_2922)
                        ? new node_status_for_app_t()
                        : NodeInterop.ParseNodeStatus(nodeStatus_2922);

                return new InitResult(fw, wifi_status,node_status, rev_to_app_2903);
                }
            catch (Exception e)
                {
                Logger.Warn(TAG, e, "");
                }

            return null;
            }

        #endregion


        /// <summary>
        /// Updates the local flag first, then sends "s0=1" or "s0=0" directly to the bridge
        /// service, bypassing the request queue.
        /// </summary>
        public void BinModeSet(bool enabled)
            {
            Logger.Info(TAG, $"enabled:{enabled}");
            BinModeHelper.Enabled = enabled;
            SendRawString(enabled ? "s0=1" : "s0=0");
            }

        public void ResetRequestQueue()
            {
            _requestQueue.Reset();
            }

        private void StartInformerBackgroundWorker()
            {
            Logger.Info(TAG, "");
            _informer.Start();
            }

        /// <summary>
        /// async void, so SetState does not wait for this method. LayersBroadcaster starts only
        /// after FirmwareBroadcastScheduler.Activate completes.
        /// </summary>
        private async void StartBackgroundWorkers()
            {
            Logger.Info(TAG, "");
            DataService.Instance.Lights_RetriesToUpdatedAt();
            AckReceiver.Current.Start();
            FirmwareBroadcaster.Current.Activate();
            await FirmwareBroadcastScheduler.Current.Activate();
            LayersBroadcaster.Current.Start();
            }

        public void StopBackgroundWorkers()
            {
            Logger.Info(TAG, "");
            // The informer call is null-conditional; the other workers are reached through their
            // Current instances.
            _informer?.Stop();
            LayersBroadcaster.Current.Stop();
            FirmwareBroadcaster.Current.Deactivate();
            FirmwareBroadcastScheduler.Current.Deactivate();
            AckReceiver.Current.Stop();
            }

        #region Sending commands

        /// <summary>Selects a target to set the DMX Address for when using the set wizard</summary>
        /// <param name="size">DMX address size</param>
        /// <param name="address">The DMXAddress to set</param>
        /// <param name="position">Actual light position</param>
        public void SelectSetWizardTarget(int size, int address, int position)
            {
            var select_command = new BoxCommand();
            select_command.AddTarget(TargetFactory.Create(TargetTypes.Single, 0));
            select_command.AddParam(58, size);
            select_command.AddParam(59, address);
            // The position is sent one-based, so position 0 goes out as 1.
            select_command.AddParam(57, position + 1);
            SendCommand(select_command);
            }

        /// <summary>Sends a command to targets</summary>
        /// <param name="command">Command to send</param>
        /// <param name="additionalLifespan">extends the lifespan temporary (ms)</param>
        /// <param name="allowRetransmit"></param>
        public void SendCommand(BoxCommand command, bool allowRetransmit = true, int additionalLifespan = 0, bool isGeneralCommand = false)
            {
            Logger.Info(TAG, $"command:{command}");
            // OR-ing means isGeneralCommand can mark a command as having no target but never
            // clears a flag already set.
            command.IsNoTargetCommand |= isGeneralCommand;

            // A command with no content is dropped before a request is created.
            if (command.Size == 0) // empty command
                return;

            //microhack: until this command is sent, other commands will be wait for response
            bool noDequeue = BridgeData.Current.IsConnected;

            // allowRetransmit and additionalLifespan are passed through to the queued request
            // unchanged.
            var request = new CoreServiceRequest(command, allowRetransmit, additionalLifespan, noDequeue)
                {
                SendToFront = command.SendToFront
                };

            _requestQueue.PushRequest(request);
            }

        public void SendCommandsBatch(IEnumerable<BoxCommand> commands)
            {
            // An empty batch is ignored, so callers may pass lists that ended up empty.
            if (!commands.Any())
                return;

            // The whole batch becomes one request, so it is queued as a unit.
            var request = new CoreServiceRequest(commands, BridgeData.Current.IsConnected);
            _requestQueue.PushRequest(request);
            }

        private static BoxCommand BuildCommand(IProgram program)
            {
            var command = new BoxCommand();

            // Effect id 999 is sent as a layer-effect call built from the program; all other
            // programs copy every param key directly.
            if (program.EffectId == 999)
                command = LayersCommander.BuildCallLayerEffectCommand(LayerEffect.Create(program));
            else
                {
                foreach (var key in program.GetParamKeys())
                    {
                    command.AddParam(key, program.GetParam(key));
                    }

                // Programs with Effect 3 or lower get param 10002 set to 0. SendProgramFromEditor
                // strips it again.
                if (program.Effect <= 3)
                    command.AddParam(10002, 0);
                }

            // Targets are set only when the program has some; otherwise the command has no
            // explicit target list.
            if (program.TargetCount > 0)
                command.SetTargetList(program.TargetList);

            return command;
            }

        public void SendProgramFromEditor(IProgram program, bool sendFull, bool shortTimed)
            {
            if (program == null)
                {
                Debugger.Break();
                return;
                }

            var command = BuildCommand(program);

            // Param 10002 is removed before caching, so the diff base in _cache never contains it
            // either.
            if (command.Params.ContainsKey(10002))
                command.Params.Remove(10002);

            // When sendFull is false and an earlier command exists, only what BoxCommandCache
            // filters from the new command against _cache is sent; otherwise the full command is
            // sent.
            var command2 = !sendFull
                    && _cache != null
                    ? BoxCommandCache.BuildFilteredCommand(_cache, command)
                    : command;

            command2.ShortTimed = shortTimed;

            SendCommand(command2);
            // The unfiltered command is cached, so the next diff compares against the full state
            // rather than the last partial send.
            _cache = command;

            DataService.Instance.SaveLastProgram(program);
            // Saved and cloned after sending, so GetCachedProgram reflects this program from now
            // on.
            _lastProgram = DataService.CreateClonedProgram(program, false);
            }

        public void SendProgram(IProgram program)
            {
            Logger.Info(TAG, $"program:{program}");

            // Unlike SendProgramFromEditor, this always sends the full command and keeps param
            // 10002.
            var command = BuildCommand(program);

            SendCommand(command);
            _cache = command;

            DataService.Instance.SaveLastProgram(program);
            _lastProgram = DataService.CreateClonedProgram(program, false);
            }

        public void SendReleaseProgram(IProgram program, int delay)
            {
            // A delay of -1 only cancels a pending release, 0 cancels it and sends immediately,
            // and any other value schedules a send after that many milliseconds.
            if (delay == -1)
                {
                StopReleaseTimer();
                }
            else if (delay == 0)
                {
                StopReleaseTimer();
                TransmitReleaseProgramF(program);
                }
            else
                {
                StartReleaseTimer(program, delay);
                }
            }

        private void TransmitReleaseTimerHandler(object state)
            {
            // This runs on a timer thread. The program is taken and the field cleared so
            // IsDelayedReleaseDone reports done, and the send itself runs on the main thread.
            var program = _transmitReleaseProgram;
            _transmitReleaseProgram = null;
            SelmerelMainThread.BeginInvokeOnMainThread(() => TransmitReleaseProgramF(program));
            }

        /// <summary>
        /// Releasing means restoring, on each affected target, the last program saved for it. The
        /// argument only decides which targets are affected.
        /// </summary>
        private void TransmitReleaseProgramF(IProgram program)
            {
            try
                {
                var commands = new List<BoxCommand>();
                var list = new List<ITarget>();

                if (program.TargetCount > 0)
                    {
                    list.AddRange(program.TargetList);
                    }
                else
                    {
                    var targets = DataService.Instance.GetSelectedTargets();

                    // When only the All target is selected and more than one target exists, the
                    // All target is released together with each other target individually.
                    if (targets.Count() == 1 && targets.First().Type == TargetTypes.All)
                        {
                        if (DataService.Instance.GetTargets().ToList().Count == 1)
                            list.Add(targets.First());
                        else
                            {
                            var target = DataService.Instance
                                    .FindTarget(t => t.Type == TargetTypes.All);

                            if (target != null)
                                list.Add(target);

                            list.AddRange(DataService.Instance.FindTargets(t => t.Type != TargetTypes.All));
                            }
                        }
                    else
                        {
                        list.AddRange(targets);
                        }
                    }

                foreach (var target in list)
                    {
                    // A target with no saved program falls back to a default program.
                    var program1 = DataService.Instance.GetExistingLastProgram(target);

                    if (program1 == null)
                        {
                        program1 = ProgramEntity.Create();
                        program1.SetDefaultValues();
                        }

                    // Every restored program is sent with a crossfade time of 1.
                    program1.CrossfadeTime = 1;
                    var command = BuildCommand(program1);
                    command.AddTarget(target);
                    commands.Add(command);
                    }

                // Requests still waiting in the queue are discarded, so the restore batch is not
                // delayed by older commands.
                _requestQueue.Reset();
                SendCommandsBatch(commands);
                }
            catch (Exception ex)
                {
                // Exceptions go to Tiamat.ShitHappens instead of propagating into the timer or
                // main-thread callback.
                Tiamat.ShitHappens(ex);
                }
            }

        private void StartReleaseTimer(IProgram program, int delay)
            {
            StopReleaseTimer();
            // A clone is stored so edits to the caller's program after scheduling do not change
            // what is released.
            _transmitReleaseProgram = DataService.CreateClonedProgram(program, false);
            // For example, with delay 1000 at TickCount 5000, the stamp is 6000.
            _releaseTimerStopTimestamp = Environment.TickCount + delay;
            // A period of -1 makes this a one-shot timer firing after delay milliseconds.
            SystemThreadingTimerExtensions.Change(_transmitReleaseTimer, delay, -1);
            }

        private void StopReleaseTimer()
            {
            _transmitReleaseTimer.Stop();
            // Clearing the field also makes IsDelayedReleaseDone return true right away.
            _transmitReleaseProgram = null;
            }

        public void SendRawString(string request)
            {
            Logger.Info(TAG, "request:" + request);
            // Raw strings bypass _requestQueue entirely, so they are neither queued nor ordered
            // relative to pending commands.
            _bridgeService.Send(request);
            }

        public void StopTransmit(bool allowRetransmit = true, int additionalLifespan = 0)
            {
            Logger.Info(TAG, $"allowRetransmit:{allowRetransmit}, additionalLifespan:{additionalLifespan}");

            // A response to param 2000 is handled by Status_OnStopTransmitReceived, which sets the
            // link to RF_LINK_TX_IDLE.
            var command = new BoxCommand
                {
                IsNoTargetCommand = true
                };

            command.AddParam(2000, (string) null);

            SendCommand(command, allowRetransmit, additionalLifespan);
            }

        public bool IsBluetoothRequired()
            {
            var f = SystemInfo.Current.IsForeground;
            var b = BridgeUpdater.Current.IsWorking;
            var u = FirmwareBroadcaster.Current.IsWorking;

            // Bluetooth is required while any of the three holds: the app is in the foreground,
            // the bridge updater is working, or the firmware broadcaster is working.
            return f || b || u;
            }

        public bool IsDelayedReleaseDone()
            {
            // Done when nothing is pending or within 200 ms of the due time. With a stamp of 6000,
            // TickCount 5801 gives -199, which is done, while 5800 gives -200, which is not.
            return _transmitReleaseProgram == null || Environment.TickCount - _releaseTimerStopTimestamp > -200;
            }

        public void DiscoverLights()
            {
            Logger.Info(TAG, "");

            try
                {
                // Discovery is skipped unless the service is online and talkback is enabled.
                if (!SystemInfo.Current.IsOnline)
                    return;

                if (!IsTalkbackEnabled)
                    return;

                SendDiscoveryCommand(1);
                }
            catch (Exception e)
                {
                Tiamat.ShitHappens(e);
                }
            }

        public void SendDiscoveryCommand(int value = 1)
            {
            Logger.Info(TAG, $"value:{value}");

            var command = new BoxCommand
                {
                IsNoTargetCommand = true
                };

            command.AddParam(500, value);

            SendCommand(command);
            }

        public void SetRadioPin_FromSelectBridge(int pin)
            {
            Logger.Info(TAG, $"pin:{pin}");

            // Reaching this while connected is logged as an error, but the pin is still stored.
            if (BridgeData.Current.IsConnected)
                {
                Logger.Error(TAG, "Impossible situation 2");
                Debugger.Break();
                }

            SelmerelPref.sp_radiopin = pin;
            }

        public void SetRadioPin_FromPopup(int pin)
            {
            Logger.Info(TAG, $"pin:{pin}");

            // Only stores the pin; SendRadioPinCommand or the next init command sends it to the
            // bridge.
            SelmerelPref.sp_radiopin = pin;
            }

        public void SendRadioPinCommand()
            {
            var new_pin = SelmerelPref.sp_radiopin;
            Logger.Info(TAG, $"pin:{new_pin}");

            var command = new BoxCommand();
            command.AddParam(63, new_pin);

            var target = TargetFactory.Create();
            // The target is flagged as a system command instead of naming a light.
            target.IsSystemCommand = true;

            command.AddTarget(target);
            SendCommand(command);
            }

        public void SendDeleteAllLightsCommand()
            {
            Logger.Info(TAG, "");

            var command = new BoxCommand
                {
                IsNoTargetCommand = true
                };

            command.AddParam(524, "00");

            SendCommand(command);
            }

        public void SendRebootCommand()
            {
            Logger.Info(TAG, "");
            // Sent raw, so the reboot string bypasses the queue and any pending requests.
            SendRawString("s1100=REBOOT");
            }

        #endregion // Sending commands

        public void OnBridgeBatteryInfoReceived(int batteryLevel, bool isCharging)
            {
            _bridgeService.OnBridgeBatteryInfoReceived(batteryLevel, isCharging);
            }

        #region Receiving responses

        /// <summary>Processes an Selmerel xml string</summary>
        public void OnResponse(string xml)
            {
            Logger.Info(TAG, "xml:" + xml);

            if (CommandDebuggerActive)
                {
                DebugResponse?.Invoke(xml);
                return;
                }

            CoreServiceResponse response = null;

            if (xml != null)
                {
                try
                    {
                    // Unparsable XML is swallowed and leaves response null, so it is still
                    // reported to the queue below.
                    response = ParseResponse(xml);
                    }
                catch
                    {
                    //Invalid xml
                    }
                }

            try
                {
                if (response == null)
                    {
                    // The flags passed to the queue differ between a failed parse and a parsed
                    // response, so the queue can tell the two cases apart.
                    _requestQueue.ProcessResponse(false, true);
                    }
                else
                    {
                    _requestQueue.ProcessResponse(true, false);
                    // The queue is informed before the response content is handled.
                    ProcessResponse(response);
                    }
                }
            catch (Exception)
                {
                // Exceptions from queue or response handling break into the debugger and are not
                // rethrown to the bridge service.
                Debugger.Break();
                }
            }

        //note: even query can send a response which will be not an answer to this query

        private CoreServiceResponse ParseResponse(string xml)
            {
            // Each child of the root becomes one item keyed by its parsed tag, in document order.
            var response = new CoreServiceResponse();
            var document = new NanoXmlDocument(xml, true);

            foreach (var node in document.Root.Children)
                {
                int param = NanoXmlBase.ParseTag(node.Tag);
                var value = node.Value;

                // Param 4004 items are dropped unless they are one of the two BridgeUpdateTransfer
                // service-format results checked here.
                if (param == 4004
                        && !BridgeUpdateTransfer.IsResponse_SERVICE_FORMAT_FORMATTED(value)
                        && !BridgeUpdateTransfer.IsResponse_SERVICE_FORMAT_FLASH_TEST_FAILED(value))
                    continue;

                var item = new CoreServiceResponseItem
                    {
                    Param = param,
                    Value = value
                    };

                response.Add(item);
                }

            return response;
            }

        private void ProcessResponse(CoreServiceResponse response)
            {
            // A response claimed by a waiting async request is not dispatched per param at all.
            if (Async_OnProcessResponse(response))
                return;

            foreach (var item in response)
                {
                ProcessResponseParam(item.Param, item.Value);
                }
            }

        private void ProcessResponseParam(int param, string value)
            {
            // Params not listed here are ignored; most cases forward the value to Info2_OnResponse
            // under its matching argument.
            switch (param)
                {
                case 127:
                    Info2_OnResponse(info_127:value);
                    break;

                case 1000:
                    Info2_OnResponse(rflink_1000:value);
                    break;

                case 2000:
                    Status_OnStopTransmitReceived();
                    break;

                case 1004:
                    Info2_OnResponse(batteryInfo_1004:value);
                    break;

                case 5011:
                    Info2_OnResponse(utc_alarm_get_5011:value);
                    break;

                case 7004:
                    Info2_OnResponse(beat_tell_bpm_7004:value);
                    break;

                case 1:
                    Status_OnDmxAddressReceived(value);
                    break;

                case 1511:
                    Info2_OnResponse(crmx_get_status_1511:value);
                    break;
                case 1512:
                    Info2_OnResponse(crmx_get_rssi_1512:value);
                    break;
                }
            }

        #endregion // Receiving responses

        #region Scene

        public IEnumerable<IProgram> SendScene(IProgram program)
            {
            var brightnessBatch = new List<BoxCommand>();
            var linkedPrograms = new List<IProgram>();
            var resultBatch = new List<BoxCommand>();
            // Works on a list copy so programs can be removed as they are grouped.
            var scenePrograms = DataService.Instance.GetScenePrograms(program).ToList();

            while (true)
                {
                var sceneProgram = scenePrograms.FirstOrDefault();

                if (sceneProgram == null)
                    break;

                // The first remaining program starts a new group and is removed so it is not
                // matched again.
                scenePrograms.RemoveAt(0);

                var linkedProgram = ProgramEntity.Create();
                DataService.CloneProgramTo(sceneProgram, linkedProgram, true);
                linkedPrograms.Add(linkedProgram);
                var target = PrepareTargetForSceneProgram(brightnessBatch, sceneProgram);
                linkedProgram.AddTarget(target);

                // Iterates over a copy because matches are removed from scenePrograms inside the
                // loop. For example, with A, B and C where A equals C, one linked program targets
                // A and C and a second targets B.
                foreach (var otherSceneProgram in new List<ISceneProgram>(scenePrograms))
                    {
                    if (Program.AreEqual(sceneProgram, otherSceneProgram))
                        {
                        target = PrepareTargetForSceneProgram(brightnessBatch, otherSceneProgram);
                        linkedProgram.AddTarget(target);
                        scenePrograms.Remove(otherSceneProgram);
                        }
                    }

                var targets = linkedProgram.TargetList;
                // The last program is saved for every target in the group, using the scene
                // program's values.
                DataService.Instance.SaveLastProgram(sceneProgram, targets);
                }

            foreach (var linkedProgram in linkedPrograms)
                {
                var command = BuildCommand(linkedProgram);
                resultBatch.Add(command);
                }

            var result = new List<BoxCommand>();
            // Brightness commands precede all program commands in the single batch.
            result.AddRange(brightnessBatch);
            result.AddRange(resultBatch);

            SendCommandsBatch(result);

            return linkedPrograms;
            }

        private ITarget PrepareTargetForSceneProgram(List<BoxCommand> brightnessBatch, ISceneProgram sceneProgram)
            {
            // The target comes from the scene program's SetId.
            var target = DataService.Instance.GetTarget(sceneProgram.SetId);

            // A submaster is stored in preferences and also queued as a brightness command.
            if (sceneProgram.HasSubmaster)
                {
                MasterBrightnessPref.SetSubMaster(target, sceneProgram.Submaster, false);
                var command = MasterBrightnessCommander.SubMasterCreateCommand(target);
                brightnessBatch.Add(command);
                }

            return target;
            }

        #endregion


        public CoreServiceStatus Status => _status;

        private void Status_OnInit()
            {
            // Link starts undefined until a first rf link value is received.
            _status = new CoreServiceStatus
                {
                Link = CoreServiceRfLink.RF_LINK_UNDEF,
                Crmx = new CoreCrmxStatus()
                };
            }

        private void Status_OnOfflineState()
            {
            // Going offline resets the link from 0 and sets the bridge-detected beat interval to
            // 0.
            _status.Link = CoreServiceRfLinkFactory.FromInt32(0);
            TapSyncHelper.SetBridgeDetectedInterval(0);
            }

        public void Status_OnRfLinkReceived(CoreServiceRfLink link)
            {
            // Only a change of link counts, so repeated reports of the same value do not resend
            // the auto-beat commands.
            if (_status.Link == link)
                return;

            _status.Link = link;

            // Entering an idle link state triggers the auto-beat enable commands.
            if (CoreServiceRfLinkFactory.IsRfIdle(_status.Link))
                Status_SendAutoBeatEnable();
            }

        private void Status_SendAutoBeatEnable()
            {
            if (TapSyncHelper.NoAutoBpm)
                return;

            var is_light = BridgeData.Current.IsLight();
            var legacy_client = BridgeData.Current.CheckFirmwareVersion(5, 14, 84);
            var talkback = SelmerelPref.talkbackplus;

            if (is_light)
                return;

            // Skipped when CheckFirmwareVersion(5, 14, 84) is false and talkbackplus is on.
            if (!legacy_client && talkback)
                return;

            var targets = DataService.Instance.GetAutoBeatTargets();

            if (!targets.Any())
                return;

            var batch = new List<BoxCommand>();

            foreach (var target in targets)
                {
                // "1" followed by the config and fade as two-digit hex; config 5 and fade 10 give
                // "1050A".
                var value = $"1{target.AutoBeatConfig:X2}{target.AutoBeatFade:X2}";

                var command = new BoxCommand();
                command.AddParam(7007, value);
                command.AddTarget(target);
                batch.Add(command);
                }

            // Manual beat is switched off before the batch is queued.
            TapSyncHelper.SetManualBeat(false);
            SendCommandsBatch(batch);
            }

        public void Status_OnStopTransmitReceived()
            {
            // Answers the stop-transmit command from StopTransmit.
            _status.Link = CoreServiceRfLink.RF_LINK_TX_IDLE;
            }

        public void Status_OnBatteryInfoReceived(string value)
            {
            // A value containing "Charging" reports level 0 as charging. Otherwise "85%" gives 85,
            // and an unparsable value gives 0.
            var charging = value.Contains("Charging");
            var batteryLevel = 0;

            if (!charging)
                {
                value = value.Replace("%", "");
                batteryLevel = int.TryParse(value, out var v) ? v : 0;
                }

            OnBridgeBatteryInfoReceived(batteryLevel, charging);
            }

        public void Status_OnDmxAddressReceived(string value)
            {
            // A failed parse leaves dmxAddress at 0, which is then stored.
            int.TryParse(value, out var dmxAddress);
            _status.DMXAddress = dmxAddress;
            }

        public void Status_OnCrmxStatusReceived(string value)
            {
            _status.Crmx.Parse(value);
            }

        public void Status_OnCrmxRssiReceived(string value)
            {
            // As with the DMX address, an unparsable RSSI is stored as 0.
            int.TryParse(value, out var rssi);
            _status.Crmx.Rssi = rssi;
            }

        //Don't do new requests on CoreService here!

        public void Info2_OnResponse(
                        string info_127 = null,
                        string batteryInfo_1004 = null,
                        string rflink_1000 = null,
                        string beat_tell_bpm_7004 = null,
                        string utc_alarm_get_5011 = null,
                        string crmx_get_status_1511 = null,
                        string crmx_get_rssi_1512 = null,
                        string wifi_status_2909 = null,
                        string node_status_2922 = null)
            {
            // Each non-null argument is handled on its own, so callers pass only the named values
            // they have.
            if (info_127 != null)
                CoreServiceInformerHelper.ProcessInfoResponse(info_127);

            if (batteryInfo_1004 != null)
                Status_OnBatteryInfoReceived(batteryInfo_1004);

            if (rflink_1000 != null)
                {
                var link = CoreServiceRfLinkFactory.FromString(rflink_1000);
                Status_OnRfLinkReceived(link);
                }

            if (beat_tell_bpm_7004 != null)
                TapSyncHelper.SetBridgeDetectedIntervalFromString(beat_tell_bpm_7004);

            if (utc_alarm_get_5011 != null)
                PowerSchemePref.ParseAlarmStatus(utc_alarm_get_5011);

            if (crmx_get_status_1511 != null)
                Status_OnCrmxStatusReceived(crmx_get_status_1511);

            if (crmx_get_rssi_1512 != null)
                Status_OnCrmxRssiReceived(crmx_get_rssi_1512);

            if (wifi_status_2909 != null)
                {
                var wifiStatus = WifiInterop.ParseWifiStatus(wifi_status_2909);
                // Wifi and node status are written into the current bridge's runtime data.
                BridgeData.Current.CurrentBridge.Runtime.WifiStatus = wifiStatus;
                }

            if (node_status_2922 != null)
                {
                var nodeStatus = NodeInterop.ParseNodeStatus(node_status_2922);
                BridgeData.Current.CurrentBridge.Runtime.NodeStatus = nodeStatus;
                }
            }

        public bool TalkbackRequired()
            {
            // Never required while disconnected. When connected, talkback is required for the
            // three ECO regions or for any bridge that is not a box.
            if (!BridgeData.Current.IsConnected)
                return false;

            var region = SelmerelPref.sp_rf_region;

            return (region == RadioFreqRegion.ECO1
                           || region == RadioFreqRegion.ECO2
                           || region == RadioFreqRegion.ECO3)
                   | !BridgeData.Current.IsBox();
            }

        public void ValidateTalkback() //Called on connect
            {
            // Re-applies the stored setting so a newly connected bridge forces talkback on when
            // TalkbackRequired demands it.
            SetTalkback(SelmerelPref.talkbackplus);
            }

        public void SetTalkback(bool enabled)
            {
            // A required talkback overrides the request; asking for false in an ECO region while
            // connected still yields true.
            enabled |= TalkbackRequired();

            // An unchanged value returns before any command or reload message.
            if (SelmerelPref.talkbackplus == enabled)
                return;

            SelmerelPref.talkbackplus = enabled;

            if (SystemInfo.Current.IsOnline)
                {
                // The firmware broadcaster is stopped before the new talkback value is sent, and
                // only while online; offline, the value reaches the bridge with the next init
                // command.
                FirmwareBroadcaster.Current.Stop();

                var command = new BoxCommand
                    {
                    IsNoTargetCommand = true
                    };

                command.AddParam(2006, enabled ? "1" : "0");

                SendCommand(command);
                }

            // A reload is requested whenever the stored value changed, online or not.
            SelmerelMessaging.Current.Send(new Messages.ReloadData());
            }

        private bool IsTalkbackEnabled => SelmerelPref.talkbackplus;

        public void SetRegion(RadioFreqRegion region)
            {
            // The region is stored first because SetTalkback reads it through TalkbackRequired,
            // and the init command reads it on the next connect.
            SelmerelPref.sp_rf_region = region;
            SetTalkback(IsTalkbackEnabled);
            FirmwareBroadcaster.Current.Init();
            // All lights are deleted from DataService and the product repository is re-initialized
            // after the region change.
            DataService.Instance.DeleteAllLights();
            ProductRepositoryHelper.Init();
            }

        }
    }
