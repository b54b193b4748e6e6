/*
 * Runs a firmware broadcast to lights as a state machine driven by timers. A product is picked by
 * RunBroadcast or by the idle auto-update check, its firmware is cut into chunks, and a start
 * command goes out. The chunks are then uploaded one by one until the light reports 100 percent
 * and the product's broadcast finishes. OnState runs when a RunState delay expires and sends
 * commands through the commander, while OnDataReceived handles the 701 status and 702 chunk
 * replies and moves the state forward. Both paths share the selected product and chunk collection,
 * and OnBroadcastFinished clears them together, returns to IDLE and schedules another run.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightsFirmwareUpdater : DataBroadcaster
    {
        // States
        enum States
        {
            /// <summary>
            /// Normal order is SELECTED, SEND_CMD_700, WAIT_FOR_SETUP, WAIT_ACK_702_DATA_PACKET,
            /// WAIT_BROADCAST, WAIT_BROADCAST_FINISH, and then IDLE again.
            /// </summary>
            IDLE,
            SELECTED,
            SEND_CMD_700,
            WAIT_FOR_SETUP,
            WAIT_ACK_702_DATA_PACKET,
            WAIT_BROADCAST,
            WAIT_BROADCAST_FINISH,
        }
        
        // Timings for each state
        private static class Timings
        {
            public static readonly int WaitForSetup_1000 = X.Value(1000);
            public static readonly int NotActive_5000 = X.Value(5000);
            /// <summary>
            /// This is the upper limit that WAIT_BROADCAST compares against GetStateTime before
            /// giving up, and it is the value 2400000 passed through X.Value.
            /// </summary>
            public static readonly int WaitBroadcast_Max_600000 = X.Value(2400000);
            public static readonly int WaitBroadcast_4000 = X.Value(4000);
            public static readonly int ChunkUpload_5000 = X.Value(5000);
        }
        
        // Static
        private const string TAG = "LightFirmwareUpdate/LightsFirmwareUpdater";

        // Members
        private List<Error> _errors;
        private readonly LightFirmwareUpdaterCommander _commander;
        
        /// <summary>
        /// Every state except IDLE counts as working, and both the timeout checks in OnState and
        /// the stop command in OnBroadcastFinished depend on that.
        /// </summary>
        private States _state = States.IDLE;
        private Product _product = null;
        private DataChunkCollection _chunks;

        /// <summary>
        /// OnState does nothing while this is false. It becomes true when an activation finds the
        /// updater idle, or when any reply reaches OnDataReceived.
        /// </summary>
        private bool _active = false;
        /// <summary>
        /// Set by Activate and consumed by the next OnState, which decides whether to go active
        /// right away or to query the light first.
        /// </summary>
        private bool _activating = false;

        // --------

        private static int GetChunkSize()
        {
            var isMac = SelmerelContainer.Current.Resolve<INativeService>().IsIOSApplicationOnMac();
            var isAndroid = Device.RuntimePlatform == Device.Android;
            var isOne = BridgeData.Current.IsEsp32();
            
            // The chunk is 448 bytes only when the bridge is an ESP32 and the app runs on Android
            // or as an iOS app on Mac. For example, an ESP32 bridge on Windows still gets 1024.
            var chunkSize = (isAndroid || isMac) && isOne ? 448 : 1024;
            
            Logger.Info(TAG, $"mac:{isMac}, droid:{isAndroid}, esp32:{isOne}, result:{chunkSize}");

            return chunkSize;
        }

        public bool IsWorking => _state != States.IDLE;

        public LightsFirmwareUpdater(CoreService service) : base(service)
        {
            Logger.Info(TAG);

            _errors = new List<Error>();
            _commander = new LightFirmwareUpdaterCommander(_service);
            
            _state = States.IDLE;
            // In the constructor the state is already IDLE, so Init only logs here.
            Init();
        }

        public void Init()
        {
            Logger.Info(TAG);

            if (IsWorking)
                StopBroadcast();
        }

        public async void Activate()
        {
            Logger.Info(TAG);
            
            // Waits one second, then sets the flag on the main thread so it doesn't race with the
            // state callbacks.
            await Task.Delay(1000);
            Device.BeginInvokeOnMainThread(() =>
            {
                _activating = true;
                RunState(1000);
            });
        }

        public void Deactivate()
        {
            Logger.Info(TAG);
            // Both flags are cleared, so scheduled runs return early in OnState until the updater
            // is activated again.
            _active = false;
            _activating = false;
        }

        public void StopBroadcast()
        {
            Logger.Info(TAG);
            if (IsWorking)
                OnBroadcastFinished(true);
        }
        
        public void RunBroadcast(Product product, FirmwareVersion version, FirmwareUpdateTypes type)
        {
            Logger.Info(TAG, $"{nameof(product)}:{product}, {nameof(version)}:{version}, {nameof(type)}:{type}");
            
            SelectProduct(product, version, type);
            // SelectProduct has already moved to SELECTED, so this run loads the chunks about a
            // second later.
            RunState(1000);
        }

        // Select Product for broadcast
        
        void SelectProduct(Product product, FirmwareVersion version, FirmwareUpdateTypes type)
        {
            Logger.Info(TAG, $"{nameof(product)}:{product}, {nameof(version)}:{version}, {nameof(type)}:{type}");

            // The product is told first, so its broadcast data, including the Firmware that
            // SELECTED reads, refers to this version.
            product.OnLightSelectedForBroadcast(version, type);
            
            _product = product;
            // A fresh collection for each broadcast, so no chunk index or CRC carries over from an
            // earlier product.
            _chunks = new DataChunkCollection();
            
            // Move to next state
            ChangeState(States.SELECTED);
        }

        void ChangeState(States state)
        {
            Logger.Info(TAG, $"{_state} >> {state}");

            _state = state;
            OnStateChanged();
        }

        void OnBroadcastSuccess()
        {
            Logger.Info(TAG);

            OnBroadcastFinished(false);
        }
        
        void OnBroadcastFailed()
        {
            Logger.Info(TAG, $"{nameof(_state)}:{_state}");
            
            // Log the error if this broadcast failed
            if (_state != States.IDLE)
            {
                var error = new Error {State = _state};
                _errors.Add(error);
            }

            OnBroadcastFinished(false);
        }

        void OnBroadcastFinished(bool cancelled)
        {
            Logger.Info(TAG, $"{nameof(cancelled)}:{cancelled}");

            // In case broadcasting was still working
            if (IsWorking)
                SendBroadcastStop();

            // Delete data for working
            if (_product != null)
            {
                _product.Devices.LightsBroadcast.OnBroadcastFinished(cancelled);              
                
                // Product and chunks are cleared together, and every state other than IDLE uses
                // both.
                _product = null;
                _chunks = null;
            }
            
            // Force to idle on finish broadcasting
            ChangeState(States.IDLE);
            
            // In case there still commands to update
            RunState(1000);
        }

        private void SendBroadcastStop()
        {
            Logger.Info(TAG);
            
            _commander.SendBroadcastStop();
        }

        // ------------------------

        #region State processing

        protected override void OnState()
        {
            Logger.Info(TAG, $"{nameof(_state)}:{_state}, {nameof(_activating)}:{_activating}, {nameof(_active)}:{_active}");

            // When activated mid-broadcast, the updater asks the light for its status instead of
            // resuming blindly. _active stays false until OnDataReceived gets that reply.
            if (_activating)
            {
                _activating = false;
                if (_state == States.IDLE)
                    _active = true;
                else
                    _commander.SendBroadcastStatus();
            }
            
            if(!_active)
                return;

            // Check for commands timeout
            if (IsWorking)
            {
                ProductManager.Refresh();
                
                // With more than two requests queued, the state is retried in two seconds and the
                // CanRunState check below is skipped.
                if (_service.RequestQueueCount() > 2)
                {
                    RunState(2000);
                    return;
                }

                // If CanRunState(40) fails, the whole broadcast is treated as failed.
                // ResetStateRetryCount is called when a chunk CRC matches or a status arrives in
                // WAIT_BROADCAST.
                if (!CanRunState(40))
                {
                    OnBroadcastFailed();
                    return;
                }
            }

            // State machine
            switch (_state)
            {
                case States.IDLE:
                {
                    // OnBroadcastFinished clears the product before switching to IDLE, so a
                    // product still set here breaks into the debugger.
                    if (_product != null)
                        System.Diagnostics.Debugger.Break();

                    Product product = null;
                    if (TalkbackStatus.IsEnabled && _active)
                        product = ProductManager.GetNextLightToStartAutoUpdate();
                    
                    // Auto-update needs talkback enabled, the AutoUpdate preference on, a
                    // candidate light and a known latest version. Otherwise the updater just
                    // checks again after the NotActive delay.
                    if (SelmerelPref.AutoUpdate && product != null)
                    {
                        var version = product.Devices.GetProductLatestVersion();
                        if(version != null)
                            SelectProduct(product, version, FirmwareUpdateTypes.Manual);
                    }
                    
                    RunState(Timings.NotActive_5000);
                    break;
                }

                case States.SELECTED:
                {
                    var firmware = _product.Devices.LightsBroadcast.Firmware;
                    var chunkSize = GetChunkSize();
                    
                    using (var stream = firmware.GetValueStream())
                    {
                        // Splits the firmware stream into chunks of the platform-dependent size,
                        // and also gives the total size and CRC32 that the start command sends.
                        _chunks.Load(stream, chunkSize);
                    }

                    Logger.SetStartTime();
                    
                    ChangeState(States.SEND_CMD_700);  
                    // A delay of zero sends the start command right away.
                    RunState(0);              
                    break;
                }
                case States.SEND_CMD_700:
                {
                    // Send CMD_700 and ask status
                    var version = _product.Devices.LightsBroadcast.GetVersionToSendStartBroadcast();
                    // Sends the firmware version, product id, hardware revision, total chunk size
                    // and CRC32 so the light can set up the broadcast.
                    _commander.SendBroadcastStartWithStatus(version, _product.Id, _product.HwRev, _chunks.ChunksSize, _chunks.ChunksCrc32);
                  
                    ChangeState(States.WAIT_FOR_SETUP);
                    RunState(Timings.WaitForSetup_1000);
                    
                    break;
                }
                case States.WAIT_FOR_SETUP:
                {   
                    // Keeps polling for status every WaitForSetup interval. The move to the chunk
                    // state happens only in OnDataReceived, when a 701 reply carries a broadcast
                    // id above zero.
                    _commander.SendBroadcastStatus();                  
                    RunState(Timings.WaitForSetup_1000);
                    break;
                }
                
                case States.WAIT_ACK_702_DATA_PACKET:
                {
                    var chunk = _chunks.GetCurrentChunk();
                    // A null chunk means every chunk has been acknowledged, so the state switches
                    // to waiting for the light to report broadcast progress.
                    if(chunk == null)
                    {
                        _product.Devices.LightsBroadcast.BroadcastExtraInfo = "";
                        ChangeState(States.WAIT_BROADCAST);
                        RunState(Timings.WaitBroadcast_4000);
                        break;
                    }
                    
                    Logger.Info(TAG, $"UPLOAD_CHUNK {_chunks.CurrentChunkIndex} of {_chunks.ChunkCount}, crc:{chunk.Crc}");

                    _product.Devices.LightsBroadcast.BroadcastExtraInfo = $"({_chunks.CurrentChunkIndex}/{_chunks.ChunkCount})";

                    _commander.SendBroadcastDataWithStatus(_product.Devices.LightsBroadcast.BroadcastId, chunk);
                    // The chunk index advances only when a 702 reply with a matching CRC arrives.
                    // If no reply comes within ChunkUpload, the next run sends the same chunk
                    // again.
                    RunState(Timings.ChunkUpload_5000);
                    break;
                }
                
                case States.WAIT_BROADCAST:
                {
                    // Timeout: there is no response from light after timeout
                    if (GetStateTime() > Timings.WaitBroadcast_Max_600000)
                    {
                        OnBroadcastFailed();
                        break;
                    }

                    _commander.SendBroadcastStatus();
                    RunState(Timings.WaitBroadcast_4000);
                    break;
                }
                
                case States.WAIT_BROADCAST_FINISH:
                {
                    var productBroadcastState = _product.Devices.LightsBroadcast.State;
                    
                    Logger.Info(TAG, $"{nameof(productBroadcastState)}:{productBroadcastState}");
                        
                    // Waits for the product's own broadcast state to reach BroadcastFinished,
                    // checking once a second. Only then is the light reported ready for reboot and
                    // the broadcast closed as a success.
                    if (_product.Devices.LightsBroadcast.State == ProductLightsBroadcast.States.BroadcastFinished)
                    {
                        // We listen to this call to proceed with the rebooting command
                        ProductManager.OnLightsReadyForReboot(new ProductKey(_product.Id, _product.HwRev));
                
                        OnBroadcastSuccess();
                    }
                    else
                        RunState(1000);

                    break;
                }
                
                // Should never reach this point
                default:
                    System.Diagnostics.Debugger.Break();
                    break;
            }
        }
        
        public void OnDataReceived(int key, string value)
        {
            Logger.Info(TAG, $"{nameof(key)}:{key}, {nameof(value)}:{value}, {nameof(_active)}:{_active}");

            // The first reply after activation turns the updater active. A 701 status saying idle
            // ends any leftover broadcast as cancelled, and any other 701 status resumes the state
            // machine in one second.
            if (!_active)
            {
                _active = true;
                if (key == 701)
                {
                    var status = BroadcastStatus.FromString(value);
                    if(status.Idle)
                        OnBroadcastFinished(true);
                    else
                        RunState(1000);
                    return;
                }
                else
                    System.Diagnostics.Debugger.Break();
            }
            
            switch (_state)
            {
                case States.WAIT_FOR_SETUP:
                {
                    if (key == 701)
                    {
                        // Cancels the pending status poll before deciding what to do next.
                        StopState();                        

                        // Verify Broadcast status
                        var broadcastId = BroadcastStatus.GetBroadcastId(value);
                        // A broadcast id of zero or less means the light isn't ready yet. The
                        // state stays in WAIT_FOR_SETUP, and the run scheduled below polls again.
                        if (broadcastId > 0)
                        {
                            _product.Devices.LightsBroadcast.OnBroadcastStarted(broadcastId);
                            _chunks.Start();

                            ChangeState(States.WAIT_ACK_702_DATA_PACKET);
                        }
                        
                        // After a successful setup, this run sends the first chunk 500 ms later.
                        RunState(500);
                    }
                    break;
                }
                
                case States.WAIT_ACK_702_DATA_PACKET:
                {
                    if (key == 702 || key == 702)
                    {
                        StopState();
                        
                        var receivedCRC = DataChunk.ParseCrc(value);
                        
                        var chunk = _chunks.GetCurrentChunk();
                        Logger.Info(TAG, $"chunk:{_chunks.CurrentChunkIndex}/{_chunks.ChunkCount}, crc={chunk.Crc}.");
                        
                        // The light acknowledges a chunk by echoing its CRC, and only an exact
                        // match advances the index. A mismatch just logs, so the same chunk stays
                        // current and is sent again.
                        if (receivedCRC == chunk.Crc)
                        {
                            Logger.Info(TAG, "crc ok. move to next chunk");
                            _chunks.LastReceivedCrc = receivedCRC;  
                            _chunks.MoveToNextChunk();

                            ResetStateRetryCount();
                        }
                        else
                        {
                            Logger.Error(TAG, "bad crc");
                        }
                    }
                    else if (key == 701) 
                    {
                        // A status reply during upload only updates the shown progress. It also
                        // schedules a run in 100 ms, which sends the current chunk.
                        var progress = BroadcastStatus.GetBroadcastProgress(value);
                        _product.Devices.LightsBroadcast.BroadcastProgress = progress;
                        RunState(100);
                    }
                    else
                        System.Diagnostics.Debugger.Break();

                    break;
                }
                
                case States.WAIT_BROADCAST:
                {
                    if (key == 701)
                    {
                        StopState();
                        ResetStateRetryCount();
                        
                        var progress = BroadcastStatus.GetBroadcastProgress(value);
                        
                        Logger.Info(TAG, $"{nameof(progress)}:{progress}");
                        
                        // 100 is shown as 99, so the product never appears finished before
                        // WAIT_BROADCAST_FINISH confirms it. For example, 100 displays as 99 and
                        // 57 stays 57.
                        _product.Devices.LightsBroadcast.BroadcastProgress = progress == 100 ? 99 : progress;
                        
                        if (progress == 100)
                        {
                            // Starts a discovery command to collect all most recent product on dashboard
                            _service.SendDiscoveryCommand(0);
                            
                            // Records the tick count when the light reported 100 percent.
                            _product.Devices.LightsBroadcast.OnBroadcasted(Environment.TickCount);
                            
                            ChangeState(States.WAIT_BROADCAST_FINISH);
                        }
                        
                        // Any status reply delays the next poll by ten seconds, and GetStateTime
                        // still limits the total wait.
                        RunState(10000);
                    }
                    break;
                }
            }
        }

        #endregion

        // --------

        public void InstallAvailableUpdate(Product product)
        {
            Logger.Info(TAG, $"{nameof(product)}:{product}");

            // Sends the power command to the product id first, then lets ProductManager mark the
            // light as rebooted.
            _commander.SendPowerCommand(product.Id);
            ProductManager.OnLightsRebooted(product);
        }

        // Errors. Save all errors
        
        private class Error
        {
            /// <summary>
            /// The state the broadcast was in when it failed, added to the error list by
            /// OnBroadcastFailed.
            /// </summary>
            public States State;
        }
    }
}
