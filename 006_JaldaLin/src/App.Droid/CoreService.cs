/*
 * Coordinates the app's link to a connected box: Init creates the request queue, the periodic
 * informer, the ack receiver and the firmware and broadcast workers, so it must run before any
 * other member. SetState drives the connection lifecycle: entering Initializing sends startup
 * commands and starts the informer, and entering Offline stops the workers and the informer.
 * Outgoing work is built as BoxCommand objects and pushed into _requestQueue as CoreServiceRequest
 * items, while batches of two or more per-light commands go through MultiUuidTransmitHelper
 * instead. The last program sent is kept both as a command, so editor updates can send only
 * changed parameters, and as a clone served by CachedProgram. A timer can delay a "release" batch
 * that restores each target's last saved program, and box responses are parsed here and reported
 * back to the queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace JaldaLin
{
    [DebexMute]
    public class CoreService
    {
        private const string TAG = "CoreService/CoreService";
        /// <summary>
        /// Fires TransmitReleaseTimerHandler once the delay given to StartReleaseTimer has elapsed.
        /// </summary>
        private SelmerelTimer _transmitReleaseTimer;
        private CoreServiceInformer _informer;
        /// <summary>
        /// Clone of the program waiting for the release timer; null means no release is pending,
        /// which IsDelayedReleaseDone relies on.
        /// </summary>
        private IProgram _transmitReleaseProgram;
        private MultiUuidTransmitHelper _multiUuidTransmitHelper;
        /// <summary>
        /// Full command from the most recent program send, used by SendProgramFromEditor as the
        /// baseline when building a filtered command that carries only changes.
        /// </summary>
        private BoxCommand _cache;
        private CoreServiceQueue _requestQueue;
        /// <summary>
        /// Clone of the last program sent, returned (cloned again) by CachedProgram; ClearCache
        /// resets it together with _cache.
        /// </summary>
        private IProgram _lastProgram;
        /// <summary>
        /// Environment.TickCount value at which the pending release is due, compared against the
        /// current tick in IsDelayedReleaseDone.
        /// </summary>
        private int _releaseTimerStopTimestamp;
        private CoreServiceResponseReader _responseReader;
        public bool HighPriority;

        public void ClearCache()
        {
            _lastProgram = null;
            _cache = null;
        }

        public void SetState(CoreServiceState state)
        {
            // Logs the old and new state before assigning, so the transition is visible even when
            // the new state needs no further work.
            Logger.Info(TAG, $"{State} >>> {state}", "SetState");
            State = state;
            switch (state)
            {
                case CoreServiceState.Online:
                    break;
                case CoreServiceState.Initializing:
                    // Invalidating the version lets OnFirmwareVersionReceived accept the next
                    // reported version; it only takes one while the version is invalid and the
                    // state is Initializing.
                    FirmwareVersion.SetInvalid();
                    // Sent as a raw string straight to the Bluetooth service, ahead of any queued
                    // command.
                    SendRawString("s0=0\n");
                    // In BLE debug mode, init commands and the informer are skipped, and
                    // ProcessResponse forwards raw responses to DebugResponse instead of parsing
                    // them.
                    if (!App.Current.Features.Dev.BleDebug)
                    {
                        SendInitCommands();
                        StartInformer();
                    }
                    break;
                case CoreServiceState.Offline:
                    StopBackgroundWorkers();
                    StopInformer();
                    FirmwareVersion.SetInvalid();
                    // The link is reset through the factory to the value for 0.
                    Link = RfLinkFactory.FromInt32(0);
                    TapSyncHelper.SetSelmerelBoxDetectedInterval(0);
                    break;
                default:
                    break;
            }
        }

        public CoreServiceState State { get; private set; }

        public RfLink Link { get; set; }

        public int RequestQueueCount() => _requestQueue.Count();
        public bool AcksAvailable { get; set; }
        public int DMXAddress { get; set; }

        public PeripheralFirmwareUploader PeripheralUploader { get; private set; }
        public LightsFirmwareUpdater LightsUpdater { get; private set; }
        public LightsFirmwareUpdaterLegacy LightsUpdaterLegacy { get; private set; }
        public LayersBroadcaster LayersBroadcaster { get; private set; }
        public AckReceiver AckReceiver { get; private set; }
        public LightsTimeoutObserver LightsTimeoutObserver { get; private set; }

        public FirmwareVersion FirmwareVersion { get; private set; }

        /// <summary>
        /// Callers always get a fresh object: a clone of the last program, or a new program with
        /// default values if nothing has been sent since Init or ClearCache.
        /// </summary>
        public IProgram CachedProgram
        {
            get
            {
                if (_lastProgram != null)
                {
                    return ProgramFactory.CreateClonedProgram(_lastProgram);
                }
                var p = ProgramFactory.CreateProgram();
                p.SetDefaultValues();
                return p;
            }
        }

        #region private

        /// <summary>
        /// Every worker receives this instance and must exist before SetState, SendCommand or
        /// RequestQueueCount is used; the release timer is created here, but its handler does
        /// nothing until StartReleaseTimer stores a program.
        /// </summary>
        public void Init()
        {
            Logger.Info(TAG, "", "Init");

            State = CoreServiceState.Offline;
            _requestQueue = new CoreServiceQueue(this);
            _informer = new CoreServiceInformer(this);
            LightsTimeoutObserver = new LightsTimeoutObserver();
            AckReceiver = new AckReceiver();
            AckReceiver.AddListener(new CoreServiceAckReceiverListener(this));
            Link = RfLink.RF_LINK_UNDEF;
            _responseReader = new CoreServiceResponseReader(this);
            _multiUuidTransmitHelper = new MultiUuidTransmitHelper();
            PeripheralUploader = new PeripheralFirmwareUploader(this);
            LightsUpdaterLegacy = new LightsFirmwareUpdaterLegacy(this);
            LightsUpdater = new LightsFirmwareUpdater(this);
            LayersBroadcaster = new LayersBroadcaster(this);
            _transmitReleaseTimer = new SelmerelTimer(TransmitReleaseTimerHandler);
            FirmwareVersion = new FirmwareVersion();
        }

        public bool IsMultiUuidTrasmitHelperBusy => _multiUuidTransmitHelper.IsBusy;

        private void InitLightsUpdater()
        {
            ProductRepository.Init();
            LightsUpdater.Init();
        }

    #endregion //private

        public void SendCommandForOneLight(Int64 uuid, BoxCommand command)
        {
            SendCommandForLights(new List<Int64> {uuid}, command);
        }

        /// <summary>
        /// Each uuid gets its own copy of the command, so the caller's command is not modified.
        /// Param 603 is chosen from the params already present: 2060 or 24 gives "0E" (14 as two
        /// hex digits), otherwise 601 gives "0D", otherwise "01" unless 611 is present or the
        /// command has no target. A single command, or none, goes through SendCommandsBatch, which
        /// ignores an empty list. Two or more go through SendBatchWithAck with a new progress
        /// listener. The ack receiver is switched to fast mode in every case, even when uuids is
        /// empty.
        /// </summary>
        public void SendCommandForLights(IEnumerable<Int64> uuids, BoxCommand command)
        {
            var cl = new List<BoxCommand>();
            foreach (var uuid in uuids)
            {
                var c = new BoxCommand(command);
                if (c.Params.ContainsKey(2060) || c.Params.ContainsKey(24))
                {
                    c.AddParam(603, $"{14:X2}");
                }
                else if (c.Params.ContainsKey(601))
                {
                    c.AddParam(603, $"{13:X2}");
                }
                else if (!c.Params.ContainsKey(611) && !c.IsNoTargetCommand)
                {
                    c.AddParam(603, $"{1:X2}");
                }

                if (!c.IsNoTargetCommand)
                {
                    var t = TargetFactory.Create(uuid);
                    c.AddTarget(t);
                }
                cl.Add(c);
            }

            if (cl.Count < 2)
            {
                SendCommandsBatch(cl);
            }
            else
            {
                var listener = new MultiUuidProgressListener();
                SendBatchWithAck(cl, listener);
            }

            FastQueryMode();
        }

        public void StartInformer()
        {
            Logger.Info(TAG, "", "StartInformer");
            _informer.Start();
        }

        private void StopInformer()
        {
            Logger.Info(TAG, "", "StopInformer");
            _informer.Stop();
        }

        /// <summary>
        /// Clearing both standby flags makes the informer's next info command ask again for param
        /// 5011 with values 2 and 1. The whole init command is pushed to the front of the queue so
        /// it goes before any queued work. Param 130 is added only for ESP32 boxes, 2006 carries
        /// the current talkback setting as "1" or "0", and 63 carries the stored radio pin.
        /// </summary>
        public void SendInitCommands()
        {
            Logger.Info(TAG, "", "SendInitCommands");
            PowerSchemeHelper.StandbyOffValid = false;
            PowerSchemeHelper.StandbyOnValid = false;
            var c = new BoxCommand { IsNoTargetCommand = true };
            c.AddParam(2015, "2147470331");
            if (AppControllerService.IsEsp32())
            {
                c.AddParam(130, null);
            }
            c.AddParam(1002, null);
            c.AddParam(1000, 0);
            c.AddParam(2004, 1);
            c.AddParam(2031, (int) SelmerelPref.RfRegion);
            c.AddParam(2006, IsTalkbackEnabled ? "1" : "0");

            int pin = SelmerelPref.Radiopin;
            c.AddParam(63, pin);
            Logger.Info(TAG, $"pin:{pin}, command:{c}", "SendInitCommands");
            SendCommandToFront(c);
        }

        public void ResetRequestQueue()
        {
            _requestQueue.Reset();
        }

        public void StartBackgroundWorkers()
        {
            Logger.Info(TAG, "", "StartBackgroundWorkers");

            LightsTimeoutObserver.StartObserve(Timings.CoreService.LightsObserverStartObserveAfterConnectDelay);
            AckReceiver.StartReceive();
            LightsUpdater.Activate();


            LayersBroadcaster.Start();
        }

        public void StopBackgroundWorkers()
        {
            Logger.Info(TAG, "", "StopBackgroundWorkers");
            
            LayersBroadcaster.Stop();
            LightsUpdater.Deactivate();
            LightsTimeoutObserver.StopObserve();
            AckReceiver.StopReceive();
        }

        /// <summary>
        /// The position is sent one-based: position 0 goes out as 57 = 1.
        /// </summary>
        public void SelectSetWizardTarget(int size, int address, int position)
        {
            var c = new BoxCommand();
            c.AddTarget(TargetFactory.Create(TargetTypes.SpecialWizard, 0));
            c.AddParam(58, size);
            c.AddParam(59, address);
            c.AddParam(57, position + 1);
            SendCommand(c);
        }

        /// <summary>
        /// Commands with Size 0 are dropped silently. The request records whether the box was
        /// connected when it was created, and sendToFront places it ahead of already queued
        /// requests.
        /// </summary>
        public void SendCommand(BoxCommand command, bool allowRetransmit = true, int additionalLifespan = 0, bool sendToFront = false)
        {
            Logger.Info(TAG, $"command:{command}");
            if (command.Size == 0) { return; }
            var request = new CoreServiceRequest(command, allowRetransmit, additionalLifespan, AppControllerService.IsConnected);
            _requestQueue.PushRequest(request, sendToFront);
        }
        private void SendCommandToFront(BoxCommand command)
        {
            Logger.Info(TAG, $"command:{command}");
            SendCommand(command, sendToFront: true);
        }

        public void SendBatchWithAck(IEnumerable<BoxCommand> commands, MultiUuidProgressListener listener)
        {
            if (!commands.Any())
            {
                return;
            }
            _multiUuidTransmitHelper.QueueCommands(commands, listener);
        }

        public void SendCommandsBatch(IEnumerable<BoxCommand> commands)
        {
            if (!commands.Any())
            {
                return;
            }
            var request = new CoreServiceRequest(commands, AppControllerService.IsConnected);
            _requestQueue.PushRequest(request, sendToFront: false);
        }

        /// <summary>
        /// Effect id 999 is sent as a layer effect call; any other program has every parameter
        /// copied. Programs with Effect at most 3 get the dummy 0x2712 parameter (10002 decimal)
        /// set to 0. The target list is set only when the program has targets, so the command
        /// otherwise has none.
        /// </summary>
        private static BoxCommand BuildCommand(IProgram program)
        {
            var c = new BoxCommand();
            if (program.EffectId == 999)
            {
                c = LayersCommander.BuildCallLayerEffectCommand(LayerEffect.Create(program));
            }
            else
            {
                foreach (int key in program.GetParamKeys())
                {
                    c.AddParam(key, program.GetParam(key));
                }
                if (program.Effect <= 3)
                {
                    //add dummy parameter for disable mono to multi converting
                    c.AddParam(0x2712, 0);
                }
            }
            if (program.TargetCount > 0)
            {
                c.SetTargetList(program.TargetList);
            }
            return c;
        }

        /// <summary>
        /// A null program stops in the debugger and sends nothing. The dummy 0x2712 parameter is
        /// always stripped here. Unless sendFull is set or nothing has been cached yet, only the
        /// differences against _cache are sent. _cache then stores the full unfiltered command, so
        /// the next comparison is against the complete state rather than the last diff.
        /// </summary>
        public void SendProgramFromEditor(IProgram program, bool sendFull, bool shortTimed)
        {
            if (program == null)
            {
                Debugger.Break();
                return;
            }
            var cnew = BuildCommand(program);
            if (cnew.Params.ContainsKey(0x2712)) //10002
            {
                cnew.Params.Remove(0x2712);
            }
            BoxCommand c = !sendFull && _cache != null ? BoxCommandCache.BuildFilteredCommand(_cache, cnew) : cnew;
            c.ShortTimed = shortTimed;
            SendCommand(c, true);
            _cache = cnew;

            DataService.Instance.SaveLastProgram(program, null);
            _lastProgram = ProgramFactory.CreateClonedProgram(program);
        }

        //отправляет одну программу
        public void SendProgram(IProgram program)
        {
            Logger.Info(TAG, $"program:{program}");
            var c = BuildCommand(program);
            c.ShortTimed = true;
            SendCommand(c, true);
            _cache = c;
            DataService.Instance.SaveLastProgram(program, null);
            _lastProgram = ProgramFactory.CreateClonedProgram(program);
        }

        /// <summary>
        /// A delay of -1 cancels any pending release, 0 cancels it and sends the release at once,
        /// and any other value replaces a pending release with this program after delay
        /// milliseconds.
        /// </summary>
        public void SendReleaseProgram(IProgram program, int delay)
        {
            if (delay == -1)
            {
                StopReleaseTimer();
                return;
            }
            if (delay == 0)
            {
                StopReleaseTimer();
                TransmitReleaseProgramF(program);
                return;
            }
            StartReleaseTimer(program, delay);
        }

        /// <summary>
        /// Clears the pending program before posting to the main thread, so IsDelayedReleaseDone
        /// reports done as soon as the timer fires, before the batch is built.
        /// </summary>
        private void TransmitReleaseTimerHandler(object state)
        {
            var p = _transmitReleaseProgram;
            _transmitReleaseProgram = null;
            Device.BeginInvokeOnMainThread(() => { TransmitReleaseProgramF(p); });
        }

        /// <summary>
        /// Targets come from the program if it has any, else from the current selection. When the
        /// selection is only the empty target, it is used alone if it is the only target known;
        /// otherwise the empty target (if found) plus all non-empty targets are used. Each target
        /// gets its own last saved program, or defaults, with CrossfadeTime 1. The queue is reset
        /// before the batch, so requests still waiting are discarded. Exceptions go to
        /// Tiamat.ShitHappens instead of propagating.
        /// </summary>
        private void TransmitReleaseProgramF(IProgram program)
        {
            try
            {
                var cl = new List<BoxCommand>();
                var l = new List<ITarget>();

                if (program.TargetCount > 0)
                {
                    l.AddRange(program.TargetList);
                }
                else
                {
                    List<ITarget> ct = DataService.Instance.GetSelectedTargets().ToList();
                    if (ct.Count == 1 && ct.First().Type == TargetTypes.EmptyTarget)
                    {
                        if (DataService.Instance.GetTargets().ToList().Count == 1)
                        {
                            l.Add(ct.First());
                        }
                        else
                        {
                            var t = DataService.Instance.FindTarget(t0 => t0.Type == TargetTypes.EmptyTarget);
                            if (t != null)
                            {
                                l.Add(t);
                            }
                            l.AddRange(DataService.Instance.FindTargets(t0 => t0.Type != TargetTypes.EmptyTarget));
                        }
                    }
                    else
                    {
                        l.AddRange(ct);
                    }
                }

                foreach (var t in l)
                {
                    var p = DataService.Instance.GetExistingLastProgram(t);
                    if (p == null)
                    {
                        p = ProgramFactory.CreateProgram();
                        p.SetDefaultValues();
                    }
                    p.CrossfadeTime = 1;
                    var c = BuildCommand(p);
                    c.AddTarget(t);
                    cl.Add(c);
                }

                //transmitting all commands
                _requestQueue.Reset();
                SendCommandsBatch(cl);
            }
            catch (Exception ex)
            {
                Tiamat.ShitHappens(ex);
            }
        }

        private void StartReleaseTimer(IProgram program, int delay)
        {
            StopReleaseTimer();
            // The program is cloned so edits made by the caller during the delay do not change
            // what is released.
            _transmitReleaseProgram = ProgramFactory.CreateClonedProgram(program);
            // Example: with TickCount 10000 and delay 500, the release is due at tick 10500.
            _releaseTimerStopTimestamp = Environment.TickCount + delay;
            _transmitReleaseTimer.Change(delay);
        }

        private void StopReleaseTimer()
        {
            // Clearing the program also makes IsDelayedReleaseDone return true.
            _transmitReleaseTimer.Stop();
            _transmitReleaseProgram = null;
        }

        //отправка сырых данных в Bluetooth сервис
        public void SendRawString(string s)
        {
            Logger.Info(TAG, "s:"+s);
            AppControllerService.Send(s);
        }

        public bool CanWrite() => AppControllerService.CanWrite();

        public event Action<string> DebugResponse;
        /// <summary>
        /// Parse failures are swallowed and treated like a null response, which is reported to the
        /// queue as (false, true). On success the queue is told (true, false) before the parsed
        /// params are processed. Exceptions from either step are swallowed, so a bad response never
        /// reaches the caller.
        /// </summary>
        public void ProcessResponse(string xml)
        {
            if (App.Current.Features.Dev.BleDebug)
            {
                DebugResponse?.Invoke(xml);
                return;
            }
            IEnumerable<ResponseParam> p = null;
            if (xml != null)
            {
                try
                {
                    p = _responseReader.ParseResponse(xml);
                }
                catch
                {
                }
            }

            try
            {
                if (p == null)
                {
                    _requestQueue.OnProcessResponse(false, true);
                }
                else
                {
                    _requestQueue.OnProcessResponse(true, false);
                    _responseReader.ProcessParams(p);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends the no-target stop command, param 2000, through the normal queue rather than to
        /// the front.
        /// </summary>
        public void StopTransmit(bool allowRetransmit = true, int additionalLifespan = 0)
        {
            Logger.Info(TAG, $"allowRetransmit:{allowRetransmit}, additionalLifespan:{additionalLifespan}");
            var c = new BoxCommand{IsNoTargetCommand = true};
            c.AddParam(2000, null);
            SendCommand(c, allowRetransmit, additionalLifespan);
        }

        /// <summary>
        /// True while the app is in the foreground or a box or light firmware update is running;
        /// the informer starts counting toward disconnect whenever this is false.
        /// </summary>
        public bool IsBluetoothRequired()
        {
            bool foreground = App.Current.State == AppState.Foreground;
            bool peripheralUpdate = PeripheralUploader.IsUpdateInProgress;
            bool lightsUpdate = LightsUpdater.IsWorking;
            return foreground || peripheralUpdate || lightsUpdate;
        }

        /// <summary>
        /// Counts the release as done up to 200 ms before its due tick: with the due tick at 10500
        /// and TickCount at 10350, 10350 - 10500 = -150, which is greater than -200, so it returns
        /// true.
        /// </summary>
        public bool IsDelayedReleaseDone()
        {
            return _transmitReleaseProgram == null
                || Environment.TickCount - _releaseTimerStopTimestamp > -200;   // -200 - armor
        }

        /// <summary>
        /// Does nothing when talkback is off. Otherwise it restarts the lights timeout observer
        /// with the auto-restart delay before queuing discovery command 500 = 1. Exceptions are
        /// passed to Tiamat.ShitHappens.
        /// </summary>
        public void DiscoverLights()
        {
            Logger.Info(TAG, "", "DiscoverLights");
            try
            {
                if (!IsTalkbackEnabled)
                {
                    return;
                }
                LightsTimeoutObserver.StopObserve();
                int delay = Timings.CoreService.LightsObserverStartObserveAutoRestartDelay;
                LightsTimeoutObserver.StartObserve(delay);
                SendDiscoveryCommand(1);
            }
            catch (Exception ex)
            {
                Tiamat.ShitHappens(ex);
            }
        }

        public void SendDiscoveryCommand(int value)
        {
            Logger.Info(TAG, $"value:{value}");
            var c = new BoxCommand{IsNoTargetCommand = true };
            c.AddParam(500, value);
            SendCommand(c);
        }

        private void FastQueryMode()
        {
            AckReceiver?.FastMode();
        }

        /// <summary>
        /// Queues the pin as a system command, then deletes all stored lights and rediscovers them.
        /// Discovery only runs if talkback is on. The pin is saved to preferences only after these
        /// steps.
        /// </summary>
        public void SetRadioPin(int pin)
        {
            Logger.Info(TAG, $"pin:{pin}");
            var t = TargetFactory.Create();
            t.IsSystemCommand = true;
            var c = new BoxCommand();
            c.AddParam(63, pin);
            c.AddTarget(t);
            SendCommand(c);
            DataService.Instance.DeleteAllLights();
            DiscoverLights();
            SelmerelPref.Radiopin = pin;
        }

        /// <summary>
        /// Both commands use the normal queue in order, so the stop command is queued ahead of the
        /// pair command, which carries the saved radio pin in param 2002.
        /// </summary>
        public void PairWithLights()
        {
            var c = new BoxCommand();
            c.AddParam(2002, SelmerelPref.Radiopin);
            c.IsNoTargetCommand = true;
            StopTransmit();
            SendCommand(c);
        }

        /// <summary>
        /// Only the first version received while Initializing with an invalid version is accepted;
        /// it moves the state to VersionReceived. Any later report is logged and ignored.
        /// </summary>
        public void OnFirmwareVersionReceived(FirmwareVersion version)
        {
            Logger.Info(TAG, $"version:{version}, FirmwareVersion:{FirmwareVersion}, State:{State}");
            if (FirmwareVersion.Valid == false && State == CoreServiceState.Initializing)
            {
                FirmwareVersion = version;
                SetState(CoreServiceState.VersionReceived);
            }
        }

        /// <summary>
        /// Scene programs that Program.AreEqual treats as equal are merged into one program with
        /// all their targets. For example, A on set 1, B on set 2 and A' equal to A on set 3 become
        /// A targeting sets 1 and 3 plus B targeting set 2. Submaster commands are collected in
        /// lightscript and placed before all program commands in one batch. The returned list holds
        /// the merged programs. The z-markers in scb record which branches ran and are passed to
        /// SaveLastProgram_Scene.
        /// </summary>
        public IEnumerable<IProgram> SendScene(IProgram program)
        {
            var scb = new StringBuilder();
            var programs = new List<IProgram>();
            var lightscript = new List<BoxCommand>();
            var programCommands = new List<BoxCommand>();

            var sp = DataService.Instance.GetScenePrograms(program).ToList();

            scb.Append("z1");
            while (true)
            {
                scb.Append("z2");
                var item = sp.FirstOrDefault();
                if (item == null)
                {
                    scb.Append("z3");
                    break;
                }

                sp.RemoveAt(0);

                var theOnlyScenePrograms = ProgramFactory.CreateProgram();
                ProgramFactory.CloneTo(item, theOnlyScenePrograms);
                programs.Add(theOnlyScenePrograms);

                var s = PrepareTargetForSceneProgram(lightscript, item);
                scb.Append("z4");
                theOnlyScenePrograms.AddTarget(s);
                if (s == null)
                {
                    scb.Append("z5");
                }

                // Iterates over a copy because matched items are removed from sp inside the loop.
                var itemsCopy = new List<ISceneProgram>(sp);
                foreach (var other in itemsCopy)
                {
                    if (!Program.AreEqual(item, other))
                    {
                        continue;
                    }
                    s = PrepareTargetForSceneProgram(lightscript, other);
                    scb.Append("z6");
                    theOnlyScenePrograms.AddTarget(s);
                    if (s == null)
                    {
                        scb.Append("z7");
                    }
                    
                    sp.Remove(other);
                }

                scb.Append("z8");
                var mmm = theOnlyScenePrograms.TargetList;
                if (mmm == null)
                {
                    scb.Append("z9");
                }
                DataService.Instance.SaveLastProgram_Scene(item, mmm, scb);
            }

            foreach (var p in programs)
            {
                var c0 = BuildCommand(p);

                programCommands.Add(c0);
            }

            var commands = new List<BoxCommand>();
            commands.AddRange(lightscript);
            commands.AddRange(programCommands);
            SendCommandsBatch(commands);

            return programs;
        }

        /// <summary>
        /// Looks up the target by the program's SetId. When the scene program has a submaster, it
        /// also adds a brightness command for that target to brightnessBatch, which the caller
        /// sends before the program commands.
        /// </summary>
        private ITarget PrepareTargetForSceneProgram(List<BoxCommand> brightnessBatch, ISceneProgram sceneProgram)
        {
            var target = DataService.Instance.GetTarget(sceneProgram.SetId);
            if (sceneProgram.HasSubmaster)
            {
                var c = MasterBrightnessHelper.SetSubMasterAndCreateCommand(target, sceneProgram.Submaster);
                brightnessBatch.Add(c);
            }
            return target;
        }

        public event Action TalkbackChanged;

        /// <summary>
        /// Talkback is forced on for the AU, TW and IN 2.4 GHz ISM regions and for ESP32 boxes.
        /// </summary>
        public bool TalkbackRequired()
        {
            var region = SelmerelPref.RfRegion;
            return region == RadioFreqRegion.CL_24ISM_AU || region == RadioFreqRegion.CL_24ISM_TW || region == RadioFreqRegion.CL_24ISM_IN
                                      || AppControllerService.IsEsp32();
        }
        /// <summary>
        /// Re-applies the current setting so SetTalkback can force it on when the region or box now
        /// requires it.
        /// </summary>
        public void ValidateTalkback()
        {
            SetTalkback(TalkbackStatus.IsEnabled);
        }
        /// <summary>
        /// A request to disable is overridden when talkback is required, and nothing happens if the
        /// resulting value matches the current status. The new value is always saved. The box is
        /// told only when connected, and disabling first stops an active lights updater broadcast.
        /// TalkbackChanged is raised whether or not the box was told.
        /// </summary>
        public void SetTalkback(bool enabled)
        {
            enabled = enabled || TalkbackRequired();
            if (TalkbackStatus.IsEnabled == enabled) { return; }
            SelmerelPref.Talkbackplus = enabled;
            if (AppControllerService.IsConnected)
            {
                if (!enabled && LightsUpdater.IsWorking)
                {
                    LightsUpdater.StopBroadcast();
                }
                var c =  new BoxCommand { IsNoTargetCommand = true };
                c.AddParam(2006, enabled ? "1" : "0");
                SendCommand(c);
            }
            TalkbackChanged?.Invoke();
        }

        public bool IsTalkbackEnabled => TalkbackStatus.IsEnabled;

        /// <summary>
        /// After saving the region, talkback is re-checked for it, stored lights are deleted, and
        /// the product repository and lights updater are initialized again.
        /// </summary>
        public void SetRegion(RadioFreqRegion region)
        {
            SelmerelPref.RfRegion = region;
            SetTalkback(IsTalkbackEnabled);
            DataService.Instance.DeleteAllLights();
            InitLightsUpdater();
        }
    }

    /// <summary>
    /// Forwards only generic acks to the lights timeout observer; every other ack callback and
    /// timeouts are ignored.
    /// </summary>
    public class CoreServiceAckReceiverListener : IAckReceiverListener
    {
        private readonly CoreService _service;

        public CoreServiceAckReceiverListener(CoreService service)
        {
            _service = service;
        }

        public void OnTimeout(long uuid, bool isSpecial)
        {
            //Empty
        }

        public void OnAckReceived(long uuid, bool isSpecial, int ackType)
        {
            _service.LightsTimeoutObserver.OnAckReceived(uuid, isSpecial, ackType);
        }

        public void OnACK200(long uuid, bool isSpecial, int command, int result1, int result2, int result3, int result4)
        {
            //Empty
        }

        public void OnACK015(long uuid, bool isSpecial, int token)
        {
            //Empty
        }

        public void OnACK002(long uuid, bool isSpecial, string name, bool isLocked)
        {
            //Empty
        }

        public void OnACK001(long uuid, bool isSpecial, ILight l)
        {
            //Empty
        }

        public void OnACK016(int totalPages, int currentPage, int lightsCount, IEnumerable<long> uuids)
        {
            //Empty
        }
    }
}
