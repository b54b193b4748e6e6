/*
 * Drives a firmware broadcast to the lights of one product through the bridge, as a single
 * instance reached through Current. Run walks a fixed sequence of phases: it obtains a broadcast
 * id (parameters 700/701), uploads the firmware in CRC-checked chunks (702), and polls the status
 * until progress reaches 100. It then waits for lights to report, sends the reboot (705)
 * automatically or after RebootLights, and waits for the lights to come back. _cts is created per
 * run and backs IsWorking; Stop and Deactivate cancel it, and every delay and send uses it, so
 * cancellation surfaces as TaskCanceledException. FirmwareBroadcastSafe records the id and chunk
 * progress for resuming, and is cleared on success or user stop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Selmerel.Core;

namespace JaldaLin
{
    public class FirmwareBroadcaster : IFirmwareBroadcaster
    {
        private const string TAG = "FirmwareBroadcast/FirmwareBroadcaster";
        /// <summary>
        /// Created lazily by Current. The constructor is private, so Current is the only way to
        /// obtain an instance.
        /// </summary>
        private static IFirmwareBroadcaster _current;
        /// <summary>
        /// Set at the start of Run and reset to null in Run's finally, so it is non-null only while
        /// a run is in progress.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Set only when a broadcast without auto reboot reaches the reboot phase. RebootLights
        /// completes it and Stop cancels it.
        /// </summary>
        private TaskCompletionSource<bool> _rebootTcs;
        /// <summary>
        /// Marks a stop that the user requested. Run's finally then sends the abort parameter 703
        /// and clears the saved state.
        /// </summary>
        private bool _stoppedFromUser;

        public static IFirmwareBroadcaster Current => _current ?? (_current = new FirmwareBroadcaster());

        private FirmwareBroadcaster()
        {
            Logger.Info(TAG);
        }

        /// <summary>
        /// Cancels any broadcast that is still running.
        /// </summary>
        public void Init()
        {
            Logger.Info(TAG);
            
            if (IsWorking)
            {
                Stop();
            }
        }
        
        /// <summary>
        /// Clears the user-stop flag before a new run. A live _cts at this point means a run is
        /// still active, which breaks into an attached debugger.
        /// </summary>
        public void Activate()
        {
            Logger.Info(TAG);
            if (_cts != null)
            {
                System.Diagnostics.Debugger.Break();
            }

            _stoppedFromUser = false;
        }

        /// <summary>
        /// Cancels without setting _stoppedFromUser. Run's finally then neither sends the abort nor
        /// clears the saved state, so the broadcast can be resumed later.
        /// </summary>
        public void Deactivate()
        {
            Logger.Info(TAG);
            _cts?.Cancel();
        }

        public bool IsWorking => _cts != null;
        
        public bool IsWaitingForLightsRebooting { get; private set; }

        /// <summary>
        /// Also cancels a pending manual-reboot wait, because that wait does not observe _cts.
        /// </summary>
        public void Stop()
        {
            Logger.Info(TAG);
            _stoppedFromUser = true;
            _cts?.Cancel();
            _rebootTcs?.TrySetCanceled();
        }

        /// <summary>
        /// Releases the wait in Run_REBOOT when auto reboot is off. It does nothing when no wait is
        /// pending.
        /// </summary>
        public void RebootLights()
        {
            _rebootTcs?.TrySetResult(true);
        }

        /// <summary>
        /// Runs one task from start to finish, and never throws for failures inside the phases.
        /// Every outcome is turned into task.Result, with ErrorMessage left null only on full
        /// success.
        /// </summary>
        public async Task Run(FirmwareBroadcastTask task)
        {
            Logger.Info(TAG, $"task:{task}");
            FirmwareBroadcast broadcast = null;
            ProductInfo productInfo = null;
            string errorMessage = null;
            var clearSafe = false;

            var result = new FirmwareBroadcastResult();

            try
            {
                // Created before the first event is sent, so listeners already see IsWorking as
                // true.
                _cts = new CancellationTokenSource();
                SendBroadcastEvent();
                
                // Records light statistics and bridge details before anything changes.
                FillResultOnStart(result, task.Key);

                productInfo = DataService.Instance.ProductsInfos.FirstOrDefault(p => p.Key.Equals(task.Key));
                if (productInfo == null)
                {
                    throw new Exception("productInfo == null");
                }

                // A task restored from saved state already carries a Broadcast. Only a fresh task
                // gets one built here.
                if (task.Broadcast == null) //Not restored
                {
                    FirmwareVersion version = GetVersionForBroadcast(task, productInfo);
                    task.Broadcast = new FirmwareBroadcast
                    {
                        Key = task.Key, 
                        Version = version,
                        AutoReboot = task.AutoReboot
                    };
                }

                broadcast = task.Broadcast;
                broadcast.OnState(FirmwareBroadcastState.Starting);
                broadcast.OnBroadcastProgress(0, 0);
                productInfo.OnBroadcastStart(broadcast);

                DataChunkCollection chunks = new DataChunkCollection();
                var chunkSize = GetChunkSize();
                // The image is looked up by task.Version. The version sent in the start command is
                // broadcast.Version, which GetVersionForBroadcast may have set to 255.255.255.
                var firmware = productInfo.Firmwares.GetFirmwareByVersionNumber(task.Version);
                Logger.Info(TAG, $"task.Version:{task.Version}, firmware:{firmware}");

                using (var input = firmware.GetValueStream())
                {
                    // The whole image is split into chunks of GetChunkSize bytes before any
                    // command is sent.
                    chunks.Load(input, chunkSize);
                }

                //if not restored from safe
                if (broadcast.BroadcastId == 0)
                {
                    //start and get broadcast_id
                    uint broadcastId = await Run_START(broadcast.Key, broadcast.Version, chunks);
                    // Run_START returns 0 when its polls end without an id.
                    if (broadcastId == 0)
                    {
                        errorMessage = "Internal error. Failed to get broadcastId";
                        throw new Exception(errorMessage);
                    }
                    broadcast.BroadcastId = broadcastId;
                   
                    // Saved at once so that a later run can resume with this id.
                    FirmwareBroadcastSafe.OnBroadcastStarted(task.Key, task.Version, broadcastId);
                } 
                
                broadcast.OnState(FirmwareBroadcastState.Loop);
                chunks.Start(broadcast.RestoredChunkIndex);

                // The condition reduces to RestoredChunkIndex > 0, so only a positive saved index
                // moves the cursor.
                if (broadcast.RestoredChunkIndex >= 0 && broadcast.RestoredChunkIndex > 0)
                {
                    //move to next current chunk for continue
                    chunks.MoveToChunk(broadcast.RestoredChunkIndex);
                }
                
                //loop data
                await Run_DATA_LOOP(broadcast, chunks);

                // Called with -1 once the data loop has ended because no chunk is left.
                FirmwareBroadcastSafe.OnChunkProgress(-1);

                //loop state
                broadcast.OnState(FirmwareBroadcastState.StateLoop);
                await Run_STATE_LOOP(broadcast);
                broadcast.OnState(FirmwareBroadcastState.Before);
                await Run_BEFORE_REBOOT(broadcast.Key);
                broadcast.OnState(FirmwareBroadcastState.Rebooting);
                await Run_REBOOT(broadcast);
                broadcast.OnState(FirmwareBroadcastState.WaitForReboot);
                await Run_REBOOTING(broadcast.Key);
                broadcast.OnState(FirmwareBroadcastState.After);
                await Run_AFTER_REBOOT();
                // Only a run that passes every phase sets this flag itself.
                clearSafe = true;
            }
            catch (TaskCanceledException e)
            {
                // Cancellation from Stop, Deactivate or the inner loops ends up here. The saved
                // state is kept unless the stop came from the user.
                Logger.Warn(TAG, e);
                errorMessage = "Stopped by user";
            }
            catch (FirmwareBroadcastException e)
            {
                Logger.Error(TAG, e);
                errorMessage = "Internal Error: ASL null response.";
                // Raised when a chunk got no reply, and the bridge connection is dropped here.
                BridgeService.Current.Disconnect();
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
                errorMessage = "Internal Error:" + e.Message;
            }
            finally
            {
                Logger.Info(TAG, $"finally, _stoppedFromUser:{_stoppedFromUser}, clearSafe:{clearSafe}");

                // Runs on success and on every failure, so the result is always filled and the
                // product is released.
                FillResultOnFinally(result, task.Key, errorMessage);
                if (broadcast != null)
                {
                    broadcast.OnState(FirmwareBroadcastState.None);
                    result.Watch = broadcast.Watch;
                    broadcast.Watch = null;
                }
                productInfo?.OnBroadcastStop();
                // Cleared so that a later Run on the same task builds a new broadcast.
                task.Broadcast = null;
                task.Result = result;

                task.Refresh();

                // From here on, IsWorking reports false.
                _cts = null;

                if (_stoppedFromUser)
                {
                    //tell about aborting
                    clearSafe = true;
                    var command = new BoxCommand { IsNoTargetCommand = true };
                    // Parameter 703 with value 0 is sent without a target, after any run that the
                    // user stopped.
                    command.AddParam(703, 0);
                    CoreService.Current.SendCommand(command, true);
                    _stoppedFromUser = false;
                }

                if (clearSafe)
                {
                    FirmwareBroadcastSafe.Clear();
                }

                SendBroadcastEvent();
            }
        }

        /// <summary>
        /// Sends the start parameters (700) together with a status query (701). It then polls 701
        /// once a second until the status yields a non-zero broadcast id, checking up to 100
        /// replies. A null reply or a missing 701 value throws instead of retrying.
        /// </summary>
        private async Task<uint> Run_START(ProductKey key, FirmwareVersion version, DataChunkCollection chunks)
        {
            var prodId = key.ProdId;
            var hwRev = key.HwRev;
            var chunks_nums = chunks.ChunksSize;
            var chunks_crc = chunks.ChunksCrc32;
            var serverMinor = 160;

            // Layout: the three version parts, product id and hardware revision as 2 hex digits
            // each, ChunksSize and ChunksCrc32 as 8 digits each, then serverMinor 160 as "A0". For
            // example, version 1.2.3 begins the string with "010203".
            var str = $"{version.V1:X2}{version.V2:X2}{version.V3:X2}{prodId:X2}{hwRev:X2}{chunks_nums:X8}{chunks_crc:X8}{serverMinor:X2}";
            var command = new BoxCommand { IsNoTargetCommand = true };
            command.AddParam(700, str);
            command.AddParam(701, null);
            var response = await CoreService.Current.Async_SendCommand(701, command, _cts);

            uint broadcastId = 0;
            for (int retry = 0; retry < 100; retry++)
            {
                if (response == null)
                {
                    throw new Exception("Internal error. Failed to start broadcast: response is null");
                }

                var status = response.Get(701);
                if (status == null)
                {
                    throw new Exception("Internal error. Failed to start broadcast: status is null");
                }

                broadcastId = BroadcastStatus.GetBroadcastId(status);

                if (broadcastId > 0)
                {
                    break;
                }
                
                await Task.Delay(1000, _cts.Token);
                command = new BoxCommand { IsNoTargetCommand = true };
                command.AddParam(701, null);
                // Follow-up polls pass 5000 as the timeout argument.
                response = await CoreService.Current.Async_SendCommand(701, command, _cts, 5000);
            }

            return broadcastId;
        }

        /// <summary>
        /// Sends the current chunk with its offset and size (702) plus a status query (701). It
        /// moves on only when the reply's 702 value parses to the chunk's CRC. Each chunk is sent
        /// up to 10 times until any reply arrives. The loop ends when GetCurrentChunk returns null.
        /// </summary>
        private async Task Run_DATA_LOOP(FirmwareBroadcast broadcast, DataChunkCollection chunks)
        {
            var chunkRetryCount = 0;
    
            while (true)
            {
                // The counter resets on each accepted chunk, so the 11th failed round in a row for
                // the same chunk aborts the upload. A failed round is a missing value or a CRC
                // mismatch.
                if (chunkRetryCount > 10)
                {
                    throw new Exception("Internal error. Data transfer failed.");
                }

                var chunk = chunks.GetCurrentChunk();
                if (chunk == null)
                {
                    break;
                }
                
                // Saved before sending, so a resumed run repeats this chunk.
                FirmwareBroadcastSafe.OnChunkProgress(chunks.CurrentChunkIndex);

                var bufferToSendHex = HexConvert.GetString(chunk.Buffer, chunk.Size);
                // For example, id 5, offset 1024 and size 1024 give "00000005", "00000400" and
                // "0400", followed by the data hex.
                var str = $"{broadcast.BroadcastId:X8}{chunk.Offset:X8}{chunk.Size:X4}{bufferToSendHex}";

                var command = new BoxCommand { IsNoTargetCommand = true };
                command.AddParam(702, str);
                command.AddParam(701, null);
                CoreServiceResponse response = null;
                for (int i = 0; i < 10; i++)
                {
                    Logger.Info(TAG, $"BROADCAST_DATA: i:{i}, chunk:{chunks.CurrentChunkIndex} of {chunks.ChunkCount}");
                    try
                    {
                        // Exceptions are swallowed here. The cancellation check and the null check
                        // below decide whether to try again.
                        response = await CoreService.Current.Async_SendCommand(702, command, _cts, 10000);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                    catch (Exception)
                    {
                        System.Diagnostics.Debugger.Break();
                    }

                    if (_cts.IsCancellationRequested)
                    {
                        // Rethrown as TaskCanceledException so that Run treats it as a stop.
                        throw new TaskCanceledException();
                    }

                    if (response != null)
                    {
                        break;
                    }
                }

                if (response == null)
                {
                    throw new FirmwareBroadcastException();
                }

                var broadcastData = response?.Get(702);
                var broadcastStatus = response?.Get(701);

                Logger.Info(TAG, "broadcastData:" + broadcastData + ", broadcastStatus:" + broadcastStatus);

                // A reply starting with "ERROR" aborts at once, with that text as the message.
                if (broadcastData != null && broadcastData.StartsWith("ERROR"))
                {
                    //error
                    throw new Exception(broadcastData);
                }

                if (broadcastData == null ||broadcastStatus == null)
                {
                    chunkRetryCount++;
                    Logger.Warn(TAG, "response is null");
                    continue;
                }
                
                var receivedChunkCrc = -1;
                // A reply that is not a decimal integer keeps -1.
                if (int.TryParse(broadcastData, out var t))
                {
                    receivedChunkCrc = t;
                }

                if (receivedChunkCrc == chunk.Crc)
                {
                    Logger.Info(TAG, "crc ok. move to next chunk");
                    chunks.MoveToNextChunk();
                    chunkRetryCount = 0;
                }
                else
                {
                    chunkRetryCount++;
                    Logger.Warn(TAG, "bad crc"); //retry chunk
                }

                // Progress is reported after every round, including failed ones.
                var uploadProgress = chunks.Progress;
                var broadcastProgress = BroadcastStatus.GetBroadcastProgress(broadcastStatus);
                Logger.Info(TAG, $"uploadProgress:{uploadProgress}, broadcastProgress:{broadcastProgress}");
                broadcast.OnBroadcastProgress(broadcastProgress, uploadProgress);
                response = null;
            }
        }

        /// <summary>
        /// Polls the broadcast status every 2 seconds, with up to 10 sends per poll. It returns
        /// when progress equals exactly 100, reporting upload progress as 100 in the meantime. The
        /// loop has no overall limit, so only progress 100 or cancellation ends it.
        /// </summary>
        private async Task Run_STATE_LOOP(FirmwareBroadcast broadcast)
        {
            while (true)
            {
                Logger.Info(TAG, "before delay 2000");
                await Task.Delay(2000, _cts.Token);
                var command = new BoxCommand {IsNoTargetCommand = true};
                command.AddParam(701, null);

                CoreServiceResponse response = null;
                for (var i = 0; i < 10; i++)
                {
                    try
                    {
                        Logger.Info(TAG, $"before Async_SendCommand:{i}");
                        response = await CoreService.Current.Async_SendCommand(701, command, _cts, 5000);
                    }
                    catch (TaskCanceledException)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                    catch (Exception)
                    {
                        System.Diagnostics.Debugger.Break();
                    }

                    if (_cts.IsCancellationRequested)
                    {
                        throw new TaskCanceledException();
                    }

                    if (response != null)
                    {
                        break;
                    }
                }

                if (response == null)
                {
                    System.Diagnostics.Debugger.Break();
                }

                var status = response.Get(701);
                if (status == null)
                {
                    System.Diagnostics.Debugger.Break();
                }

                Logger.Info(TAG, "status:" + status);

                var progress = BroadcastStatus.GetBroadcastProgress(status);
                broadcast.OnBroadcastProgress(progress, 100);

                if (progress == 100)
                {
                    break;
                }

                response = null;
            }
        }
        
        /// <summary>
        /// Skipped on a virtual device. Otherwise it asks all lights for their versions, then
        /// checks once a second until the data service reports a count above zero for this product,
        /// or 101 checks have passed.
        /// </summary>
        private async Task Run_BEFORE_REBOOT(ProductKey key)
        {
            if (SystemInfo.Current.VirtualDevice)
            {
                return;
            }
            
            await Task.Delay(1000, _cts.Token);
            
            //request version of all lights:
            CoreService.Current.SendDiscoveryCommand();
            var counter = 0;
            int countToReset;
            do
            {
                counter++;
                await Task.Delay(1000, _cts.Token);
                countToReset = DataService.Instance.GetProductInfoCountToReset(key);
                Logger.Info(TAG, $"counter:{counter}, countToReset:{countToReset}");
            } while (countToReset <= 0 && counter <= 100);
            
            if (SelmerelPref.update_mode == FirmwareUpdateMode.ConcurrentRF)
            {
                //for concurrent mode, we need little more time for BTB to restart itself
                await Task.Delay(10000, _cts.Token);
            }
        }
        
        /// <summary>
        /// Waits for RebootLights when auto reboot is off, or 5 seconds otherwise. It then sends
        /// parameter 705 aimed at the product id and marks that product's lights as rebooted in the
        /// data service.
        /// </summary>
        private async Task Run_REBOOT(FirmwareBroadcast broadcast)
        {
            var key = broadcast.Key;
            var autoReboot = broadcast.AutoReboot;
            Logger.Info(TAG, $"key:{key}, autoReboot:{autoReboot}");
            if (!autoReboot)
            {
                _rebootTcs = new TaskCompletionSource<bool>();
                // This await ignores _cts. Apart from RebootLights, only Stop ends it, through
                // TrySetCanceled, which makes the await throw TaskCanceledException.
                var rebootResult = await _rebootTcs.Task; //WAIT
                Logger.Info(TAG, $"rebootResult:{rebootResult}");
            }
            else
            {
                await Task.Delay(5000, _cts.Token);
            }

            //rebooting...
            var target = TargetFactory.Create();
            target.Type = TargetTypes.Product;
            target.ProdId = key.ProdId;
            var command = new BoxCommand();
            command.AddTarget(target);
            command.AddParam(705, 30241);
            CoreService.Current.SendCommand(command, true);

            DataService.Instance.SetLightsRebooted(broadcast.Key);
        }

        /// <summary>
        /// Checks every 5 seconds, up to 120 times (about 10 minutes), whether the product's lights
        /// are still rebooting. Any exception, including cancellation, is only logged, so Run goes
        /// on to the next phase. The finally always clears the waiting flag and notifies listeners.
        /// </summary>
        private async Task Run_REBOOTING(ProductKey key)
        {
            Logger.Info(TAG, $"key:{key}");
            try
            {
                IsWaitingForLightsRebooting = true;
                SendBroadcastEvent();

                for (var counter = 120; counter > 0; counter--)
                {
                    await Task.Delay(5000, _cts.Token);

                    var rebooting = DataService.Instance.CheckIfLightsRebooting(key);
                    Logger.Info(TAG, $"rebooting:{rebooting}, counter: {counter}");
                    if (!rebooting)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e);
            }
            finally
            {
                IsWaitingForLightsRebooting = false;
                SendBroadcastEvent();
            }
        }
        
        /// <summary>
        /// Refreshes product infos, then waits 5 seconds unless running on a virtual device.
        /// </summary>
        private async Task Run_AFTER_REBOOT()
        {
            DataService.Instance.RefreshProductInfos();
            
            if (!SystemInfo.Current.VirtualDevice)
            {
                await Task.Delay(5000, _cts.Token);
            }
        }
    
        /// <summary>
        /// Takes the "before" light statistics and a text summary of the bridge version, name,
        /// connection method and radio PIN.
        /// </summary>
        private void FillResultOnStart(FirmwareBroadcastResult result, ProductKey key)
        {
            Logger.Info(TAG);
            result.LightsBefore = DataService.Instance.GetProductInfoStatistics(key);

            var sb = new System.Text.StringBuilder();
            Bridge bridgeData = BridgeData.Current.CurrentBridge;
            FirmwareVersion btbFirmwareVersion = CoreService.Current.FirmwareVersion;
            sb.AppendLine("BTB version:" + btbFirmwareVersion.VersionStringUser);
            sb.AppendLine("BTB name:" + bridgeData.Name);
            sb.AppendLine($"BTB connection:{bridgeData.LastConnectionMethod}");
            sb.AppendLine($"Radio PIN:{SelmerelPref.sp_radiopin}");
            result.Info = sb.ToString();
        }

        /// <summary>
        /// Takes the "after" statistics. errorMessage is null when the run succeeded.
        /// </summary>
        private void FillResultOnFinally(FirmwareBroadcastResult result, ProductKey key, string errorMessage)
        {
            Logger.Info(TAG);
            result.LightsAfter = DataService.Instance.GetProductInfoStatistics(key);
            result.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Keeps the requested version only when a latest firmware exists, equals task.Version, and
        /// Overwrite is off. In every other case it returns 255.255.255. For example, with latest
        /// 1.2.3, task 1.2.3 keeps 1.2.3, while task 1.2.2 gives 255.255.255.
        /// </summary>
        private FirmwareVersion GetVersionForBroadcast(FirmwareBroadcastTask task, ProductInfo productInfo)
        {
            var currentVersion = productInfo.Firmwares.GetLatest();
            var version254 = new FirmwareVersion(255, 255, 255);

            FirmwareVersion version;
            if (currentVersion == null || task.Overwrite)
            {
                version = version254;
            }
            else
            {
                version = currentVersion.Equals(task.Version) ? task.Version : version254;
            }

            return version;
        }

        /// <summary>
        /// Uses 448 bytes when BridgeData reports IsEsp32 and the app runs on Android or as an iOS
        /// app on a Mac. Otherwise it uses 1024 bytes.
        /// </summary>
        private static int GetChunkSize()
        {
            var mac = SelmerelContainer.Current.Resolve<JaldaLin.INativeService>().IsIOSApplicationOnMac();
            var droid = SystemInfo.Current.IsAndroid;
            var esp32 = BridgeData.Current.IsEsp32();
            var result = (droid || mac) && esp32 ? 448 : 1024;
            Logger.Info(TAG, $"mac:{mac}, droid:{droid}, esp32:{esp32}, result:{result}");
            return result;
        }
        
        /// <summary>
        /// Sent at the start and end of Run and around the reboot wait, so listeners can refresh
        /// their view of the broadcaster's state.
        /// </summary>
        private static void SendBroadcastEvent()
        {
            SelmerelMessaging.Current.Send<Messages.FirmwareBroadcast>(new Messages.FirmwareBroadcast());
        }
    }
}
