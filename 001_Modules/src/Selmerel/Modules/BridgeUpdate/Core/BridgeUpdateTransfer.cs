/*
 * Sends a firmware image to the connected bridge through CoreService commands and reports
 * progress, formatting ticks and the final BridgeUpdateResult back to the owning BridgeUpdater.
 * Start launches Run, which splits the firmware stream into chunks sized per platform, then makes
 * up to two attempts, each announcing the file name, then the total size, then sending every
 * chunk. A data phase that does not finish is followed by a flash format. All device calls share
 * _cts, so Cancel only has an effect while Run is active. Failures become BridgeUpdateResult
 * values through BridgeUpdateException, and Run always ends by calling OnTransferFinish.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BridgeUpdateTransfer
    {
        private const string TAG = "BridgeUpdate/BridgeUpdateTransfer";

        private readonly BridgeUpdater _updater;
        /// <summary>
        /// Created at the start of Run and set back to null when it ends; every send and delay in a
        /// run uses it.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Set by DebugFlashFormat and cleared at the start of each data phase; while set, the next
        /// response makes the data phase stop unfinished, which leads Run into a flash format.
        /// </summary>
        private bool _debugFlashFormat;

        public BridgeUpdateTransfer(BridgeUpdater updater)
        {
            Logger.Info(TAG, "", ".ctor");
            _updater = updater;
        }

        private int GetMaxChunkSize()
        {
            bool isDev = SystemInfo.Current.DeveloperMode;
            isDev = true;
            bool isIOSOnMac = SelmerelContainer.Current.Resolve<INativeService>().IsIOSApplicationOnMac();
            bool isAndroid = SystemInfo.Current.IsAndroid;
            bool isEsp32 = BridgeData.Current.IsEsp32();
            int size;
            if (isAndroid)
            {
                // Android: 128 * 4 = 512 bytes per chunk when both flags hold, otherwise 128 * 2 =
                // 256 bytes.
                size = (isDev && isEsp32) ? 128 * 4 : 128 * 2;
            }
            else
            {
                // Every other platform uses 128 - 16 - 2 = 110 bytes per chunk.
                size = 128 - 16 - 2;
            }
            return size;
        }

        /// <summary>
        /// Returns at once; Run is async void, so the outcome reaches the caller only through
        /// BridgeUpdater.OnTransferFinish.
        /// </summary>
        public void Start(ProductFirmware firmware)
        {
            Logger.Info(TAG, "", nameof(Start));
            Run(firmware);
        }

        public void Cancel()
        {
            Logger.Info(TAG, "", nameof(Cancel));
            // Does nothing when no run is active, because _cts is null then.
            _cts?.Cancel();
        }

        public void DebugFlashFormat()
        {
            Logger.Info(TAG, "", nameof(DebugFlashFormat));
            _debugFlashFormat = true;
        }

        private async void Run(ProductFirmware firmware)
        {
            Logger.Info(TAG, "", nameof(Run));
            BridgeUpdateResult result = BridgeUpdateResult.None;
            try
            {
                // Assigned before the first await, so _cts already exists when Start returns and
                // Cancel works immediately.
                _cts = new CancellationTokenSource();
                DataChunkCollection chunks = new DataChunkCollection();
                try
                {
                    int chunkSize = GetMaxChunkSize();
                    using (var stream = firmware.GetValueStream())
                    {
                        chunks.Load(stream, chunkSize);
                    }
                }
                catch
                {
                    throw new BridgeUpdateException(BridgeUpdateResult.Resource);
                }
                bool ok = false;
                // Two attempts: a failed data phase formats the flash and waits 500 ms before
                // retrying, and a second failure still formats before the loop ends with
                // Exhausted.
                for (int i = 0; i < 2; i++)
                {
                    Logger.Info(TAG, $"i:{i}", nameof(Run));
                    await Run_WAIT_FILENAME();
                    await Run_WAIT_FILESIZE(chunks.ChunksSize);
                    // Rewinds to chunk 0 so a retry resends the whole image.
                    chunks.Start(0);
                    ok = await Run_WAIT_DATA(chunks);
                    if (ok)
                    {
                        break;
                    }
                    await Run_FORMATTING();
                    await Task.Delay(500);
                }
                result = ok ? BridgeUpdateResult.Success : BridgeUpdateResult.Exhausted;
            }
            catch (TaskCanceledException)
            {
                // A cancellation counts as UserBreak while the bridge is still connected,
                // otherwise as Disconnected.
                bool isConnected = BridgeData.Current.IsConnected;
                result = isConnected ? BridgeUpdateResult.UserBreak : BridgeUpdateResult.Disconnected;
            }
            catch (BridgeUpdateException e)
            {
                result = e.Result;
                Debugger.Break();
            }
            catch (Exception)
            {
                Debugger.Break();
            }
            finally
            {
                _cts = null;
            }
            _updater.OnTransferFinish(result);
        }

        /// <summary>
        /// Announces the update file name and requires the bridge to echo it back in parameter
        /// 4005, trailing newlines removed, within 1500 ms. A mismatch or any failure other than
        /// cancellation becomes FileName; cancellation passes through unchanged so Run can classify
        /// it.
        /// </summary>
        private async Task Run_WAIT_FILENAME()
        {
            Logger.Info(TAG, "", nameof(Run_WAIT_FILENAME));
            try
            {
                BoxCommand command = new BoxCommand() { IsNoTargetCommand = true };
                command.AddParam(2015, 536873939);
                command.AddParam(2031, 255);
                command.AddParam(4005, "UPDATE.FR2");

                CoreServiceResponse response = await CoreService.Current.Async_SendCommand(4005, command, _cts, 1500);

                string responseFilename = response.Get(4005).Trim('\n');
                Logger.Info(TAG, "response:" + responseFilename, nameof(Run_WAIT_FILENAME));

                if (!"UPDATE.FR2".Equals(responseFilename))
                {
                    throw new Exception();
                }
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new BridgeUpdateException(BridgeUpdateResult.FileName);
            }
        }

        /// <summary>
        /// Sends the total byte count as a decimal string and requires the identical string back,
        /// e.g. 123456 must return "123456". A zero size, a different reply or any failure other
        /// than cancellation becomes Size.
        /// </summary>
        private async Task Run_WAIT_FILESIZE(int fileSize)
        {
            Logger.Info(TAG, "", nameof(Run_WAIT_FILESIZE));
            try
            {
                if (fileSize == 0)
                {
                    throw new Exception();
                }
                string fileSizeString = $"{fileSize}";

                BoxCommand command = new BoxCommand() { IsNoTargetCommand = true };
                command.AddParam(4006, fileSizeString);

                CoreServiceResponse response = await CoreService.Current.Async_SendCommand(4006, command, _cts, 1500);
                string responseSize = response.First(true);
                Logger.Info(TAG, "response:" + responseSize, nameof(Run_WAIT_FILESIZE));

                if (!fileSizeString.Equals(responseSize))
                {
                    throw new Exception();
                }
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new BridgeUpdateException(BridgeUpdateResult.Size);
            }
        }

        /// <summary>
        /// Sends chunks in order until GetCurrentChunk returns null, then returns true. It returns
        /// false when the debug format flag is seen or the bridge reports it could not create the
        /// file; both make Run format and retry. retryCount counts sends of the current chunk and
        /// resets when the chunk advances or the bridge names the chunk it expects. Once 11 sends
        /// pass without that, the next pass fails with Write.
        /// </summary>
        private async Task<bool> Run_WAIT_DATA(DataChunkCollection chunks)
        {
            Logger.Info(TAG, "", nameof(Run_WAIT_DATA));
            bool result = false;
            DataStopWatch<string> stopwatch = new DataStopWatch<string>();
            stopwatch.Start();
            try
            {
                bool fw528 = BridgeData.Current.CheckFirmwareVersion(5, 2, 8);
                int retryCount = 0;
                _debugFlashFormat = false;
                int timeoutMs = 2 * 60 * 1000;
                Logger.Info(TAG, $"fw528:{fw528}", nameof(Run_WAIT_DATA));
                while (true)
                {
                    if (retryCount > 10)
                    {
                        Debugger.Break();
                        throw new Exception("Too much retry");
                    }
                    DataChunk chunk = chunks.GetCurrentChunk();
                    if (chunk == null)
                    {
                        result = true;
                        break;
                    }
                    if (chunks.CurrentChunkIndex == 10)
                    {
                        timeoutMs = 15 * 1000;
                    }
                    timeoutMs = 5 * 1000;
                    bool esp32 = BridgeData.Current.IsEsp32();
                    bool lastChunkEsp32 = chunks.ChunkCount - chunks.CurrentChunkIndex == 1 && esp32;
                    Logger.Info(TAG, $"processing[({retryCount}]:{chunks.CurrentChunkIndex} of {chunks.ChunkCount} / timeout:{timeoutMs}", nameof(Run_WAIT_DATA));
                    BoxCommand command = new BoxCommand() { IsNoTargetCommand = true };
                    // Newer framing: chunk index and chunk size as two big-endian bytes each, then
                    // the chunk data, then its CRC as two big-endian bytes, all hex-encoded into
                    // one parameter. For index 3 and size 256 the header bytes are 00 03 01 00;
                    // values above 65535 keep only their low 16 bits.
                    if (fw528)
                    {
                        int currentChunkIndex = chunks.CurrentChunkIndex;
                        byte[] buffer = new byte[4];
                        buffer[0] = (byte)((currentChunkIndex >> 8) & 0xFF);
                        buffer[1] = (byte)((currentChunkIndex >> 0) & 0xFF);
                        buffer[2] = (byte)((chunk.Size >> 8) & 0xFF);
                        buffer[3] = (byte)((chunk.Size >> 0) & 0xFF);
                        string hex = HexConvert.GetString(buffer, buffer.Length);
                        hex += HexConvert.GetString(chunk.Buffer, chunk.Size);
                        byte[] crcBytes = new byte[2];
                        crcBytes[0] = (byte)((chunk.Crc >> 8) & 0xFF);
                        crcBytes[1] = (byte)((chunk.Crc >> 0) & 0xFF);
                        hex += HexConvert.GetString(crcBytes, crcBytes.Length);
                        command.AddParam(4009, hex);
                    }
                    else
                    {
                        string hex = HexConvert.GetString(chunk.Buffer, chunk.Size);
                        command.AddParam(4007, hex);
                    }
                    int cmd = fw528 ? 4009 : 4007;
                    // On ESP32 the final chunk is sent as a raw string without waiting for a
                    // reply, with a 1 s pause before and after, and counts as success without a
                    // CRC check.
                    if (lastChunkEsp32)
                    {
                        await Task.Delay(1000);
                        string commandString = command.GetString();
                        CoreService.Current.SendRawString(commandString);
                        await Task.Delay(1000); 
                        Logger.Info(TAG, "last_esp32, after wait1", nameof(Run_WAIT_DATA));
                        result = true;
                        break;
                    }
                    CoreServiceResponse response = await CoreService.Current.Async_SendCommand(cmd, command, _cts, timeoutMs);
                    // Cancellation seen after the send is turned into TaskCanceledException so Run
                    // classifies it like any other cancellation.
                    if (_cts.IsCancellationRequested)
                    {
                        throw new TaskCanceledException();
                    }
                    retryCount++;
                    // A null response resends the same chunk on the next pass; replies matching
                    // none of the branches below do the same.
                    if (response != null)
                    {
                        string responseString = response.First(true);
                        int responseCrc;
                        // The reply is the bridge's CRC as a decimal integer; a match advances to
                        // the next chunk, a mismatch throws and ends as Write.
                        bool crcParsed = int.TryParse(responseString, out responseCrc);
                        Logger.Info(TAG, $"retryCount:{retryCount}, crcParsed:{crcParsed}, responseCrc:{responseCrc}, _debugFlashFormat:{_debugFlashFormat}, response:{responseString}", nameof(Run_WAIT_DATA));
                        if (_debugFlashFormat)
                        {
                            break;
                        }
                        if (crcParsed)
                        {
                            if (responseCrc == chunk.Crc)
                            {
                                retryCount = 0;
                                chunks.MoveToNextChunk();
                                // Progress is reported as the acknowledged chunk's Offset against
                                // the total ChunksSize.
                                string info = stopwatch.GetFormattedSpeed(chunk.Offset);
                                _updater.OnTransferProgress(chunk.Offset, chunks.ChunksSize, info);
                            }
                            else
                            {
                                throw new Exception("crc_todo!");
                            }
                        }
                        else if (responseString.StartsWith("ERROR: FAILED TO CREATE FILE"))
                        {
                            break;
                        }
                        else if (responseString.StartsWith("ERROR: EXPECTED "))
                        {
                            int expectedChunkIndex;
                            // 16 is the length of "ERROR: EXPECTED ", so "ERROR: EXPECTED 42"
                            // jumps to chunk 42. An unparsable index leaves the position unchanged
                            // and does not reset retryCount.
                            if (int.TryParse(responseString.Substring(16), out expectedChunkIndex))
                            {
                                retryCount = 0;
                                chunks.MoveToChunk(expectedChunkIndex); 
                            }
                        }
                        else if (responseString.StartsWith("ERROR: INCORRECT SIZE"))
                        {
                            throw new BridgeUpdateException(BridgeUpdateResult.IncorrectSize);
                        }
                    }
                }
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (BridgeUpdateException)
            {
                throw;
            }
            catch (Exception)
            {
                Debugger.Break();
                throw new BridgeUpdateException(BridgeUpdateResult.Write);
            }
            finally
            {
                stopwatch.Stop();
            }
            return result;
        }

        /// <summary>
        /// Turns bin mode off and sends a raw format command with a 100 s timeout, then polls every
        /// 400 ms, up to 200 times (80 s), reporting each poll index to
        /// BridgeUpdater.OnTransferFormatting. A reply starting with FORMATTED turns bin mode back
        /// on and returns; that is the only path that does so. A FLASH TEST FAILED reply, an
        /// unfinished task or any other reply all become FlashTest, while cancellation passes
        /// through.
        /// </summary>
        private async Task Run_FORMATTING()
        {
            Logger.Info(TAG, "", nameof(Run_FORMATTING));
            try
            {
                Logger.Info(TAG, "!!!!!!!!!!!!!!! FORMATTING BEGIN!!!!!!!!!!!!", nameof(Run_FORMATTING));
                CoreService.Current.BinModeSet(false);
                Task<CoreServiceResponse> formatTask = CoreService.Current.Async_SendRawString(4004, "s4004=4711&s4001=0&s4001=4&s4001=17&s4001=31", _cts, 100000);
                for (int i = 0; i < 200; i++)
                {
                    _updater.OnTransferFormatting(i);
                    await Task.Delay(400, _cts.Token);
                    if (_cts.Token.IsCancellationRequested)
                    {
                        throw new TaskCanceledException();
                    }
                    if (formatTask.IsCompleted)
                    {
                        break;
                    }
                }
                if (!formatTask.IsCompleted)
                {
                    Debugger.Break();
                    throw new Exception();
                }
                CoreServiceResponse response = formatTask.Result;
                string responseString = response.First(false);

                if (IsResponse_SERVICE_FORMAT_FORMATTED(responseString))
                {
                    CoreService.Current.BinModeSet(true);
                    return;
                }
                if (IsResponse_SERVICE_FORMAT_FLASH_TEST_FAILED(responseString))
                {
                    throw new BridgeUpdateException(BridgeUpdateResult.FlashTest);
                }
                Debugger.Break();
                throw new Exception();
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (BridgeUpdateException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new BridgeUpdateException(BridgeUpdateResult.FlashTest);
            }
        }

        /// <summary>
        /// Both checks are culture-invariant prefix tests on the raw reply text.
        /// </summary>
        public static bool IsResponse_SERVICE_FORMAT_FORMATTED(string response)
        {
            return response.StartsWith("FORMATTED", StringComparison.InvariantCulture);
        }

        public static bool IsResponse_SERVICE_FORMAT_FLASH_TEST_FAILED(string response)
        {
            return response.StartsWith("FLASH TEST FAILED", StringComparison.InvariantCulture);
        }
    }
}
