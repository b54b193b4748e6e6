using System;
using System.Threading;
using System.Threading.Tasks;
using JaldaLin.Messages;

namespace JaldaLin
{
    /// <summary>
    /// A singleton that uploads the serialized layers in three phases. First it announces size and
    /// CRC32, then polls for a broadcast id. Next it sends the chunks, retrying each one until the
    /// reply echoes its CRC. Last it polls until the status reports idle, publishing progress along
    /// the way. Start must be called before RunBroadcast does anything. A non-null _cts marks a run
    /// in progress and cancels its awaits.
    /// </summary>
    public class LayersBroadcaster : ILayersBroadcaster
    {
        private const string TAG = "Layers/LayersBroadcaster";

        private static ILayersBroadcaster _current;
        private CancellationTokenSource _cts;
        private bool _started;

        public static ILayersBroadcaster Current => _current ?? (_current = new LayersBroadcaster());

        /// <summary>
        /// True only between the token's creation in RunBroadcast and its clearing in finally.
        /// </summary>
        public bool IsWorking => _cts != null;

        public LayersBroadcaster()
        {
            Logger.Info(TAG, "");
        }

        /// <summary>
        /// Only enables later runs; it sends nothing.
        /// </summary>
        public void Start()
        {
            Logger.Info(TAG, "");
            _started = true;
        }

        /// <summary>
        /// Blocks further runs and cancels any run in progress.
        /// </summary>
        public void Stop()
        {
            Logger.Info(TAG, "");
            _started = false;
            CancelBroadcast();
        }

        public void CancelBroadcast()
        {
            Logger.Info(TAG, "");
            _cts?.Cancel();
        }

        /// <summary>
        /// async void, so callers cannot await it. Early returns for a running or not-started
        /// broadcaster happen before the try, so they send nothing. An empty serialization returns
        /// inside the try, so the finally block still runs.
        /// </summary>
        public async void RunBroadcast()
        {
            Logger.Info(TAG, "");

            if (IsWorking)
            {
                Logger.Warn(TAG, "");
                return;
            }

            if (!_started)
            {
                Logger.Warn(TAG, "");
                return;
            }

            try
            {
                _cts = new CancellationTokenSource();

                // Progress 0 is published before serialization starts.
                OnProgress(0);

                var bytes = LayersSerializer.SerializeLayers();
                if (bytes.Length == 0) return;

                var data = LayersBroadcastData.Create(bytes);

                await RunBroadcastImpl(data);
            }
            catch (TaskCanceledException)
            {
                // skip
            }
            catch (Exception exc)
            {
                Logger.Error(TAG, exc);
            }
            finally
            {
                // Clearing the token lets the next RunBroadcast proceed. The stop command,
                // discovery command and progress 100 follow on success, cancellation or error.
                _cts = null;

                SendStop();
                CoreService.Current.SendDiscoveryCommand();
                OnProgress(100);
            }
        }

        private async Task RunBroadcastImpl(LayersBroadcastData data)
        {
            // start broadcasting

            uint broadcastId = 0;
            {
                // Eight hex digits of total size, then eight of CRC32; a size of 3000 gives
                // "00000BB8" followed by the CRC.
                var crc = $"{data.Chunks.ChunksSize:X8}{data.Chunks.ChunksCrc32:X8}";

                var command2 = new BoxCommand { IsNoTargetCommand = true };
                command2.AddParam(Layers.BroadcastCrc_0x02B8, crc);
                command2.AddParam(Layers.BroadcastStatus_0x02B9, null);
                var result2 = await CoreService.Current.Async_SendCommand(Layers.BroadcastStatus_0x02B9, command2, _cts, 1500);
                var status2 = BroadcastStatus.FromString(result2.Get(Layers.BroadcastStatus_0x02B9));
                // The first reply is only logged; the polling loop below decides whether the
                // upload goes ahead.
                Logger.Info(TAG, $"is idle:{status2.Idle}");

                // Up to ten polls, one second apart. A broadcast id of 0 means none is assigned
                // yet.
                var i = 0;
                while (i < 10)
                {
                    Logger.Info(TAG, $"i:{i}");

                    var command = new BoxCommand { IsNoTargetCommand = true };
                    command.AddParam(Layers.BroadcastStatus_0x02B9, null);
                    var result = await CoreService.Current.Async_SendCommand(Layers.BroadcastStatus_0x02B9, command, _cts, 1500);

                    var value = result.Get(Layers.BroadcastStatus_0x02B9);
                    Logger.Info(TAG, "value:" + value);
                    broadcastId = BroadcastStatus.GetBroadcastId(value);
                    Logger.Info(TAG, $"broadcastId:{broadcastId}");
                    if (broadcastId > 0) break;

                    await Task.Delay(1000, _cts.Token);

                    i++;
                }

                Logger.Info(TAG, $"broadcastId:{broadcastId}");

                // This throw reaches RunBroadcast's general catch, where it is logged before the
                // finally steps.
                if (broadcastId == 0) throw new Exception("broadcastId == 0");
            }

            // start sending data

            data.StartUploadingChunks(broadcastId);

            // j counts send attempts for the current chunk: the 11th attempt throws, so each chunk
            // gets ten tries.
            var j = 0;

            while (true)
            {
                var chunk = data.Chunks.GetCurrentChunk();
                // A null chunk means every chunk was acknowledged.
                if (chunk == null) break;

                j++;
                if (j > 10)
                {
                    throw new Exception("failed to send chunk");
                }

                var b = HexConvert.GetString(chunk.Buffer, chunk.Size);
                // Broadcast id (8 hex digits), offset (8), size (4), then the data as hex. A chunk
                // at offset 0x400 with size 0x400 in broadcast 5 starts "00000005000004000400".
                var args = $"{broadcastId:X8}{chunk.Offset:X8}{chunk.Size:X4}{b}";

                var command = new BoxCommand { IsNoTargetCommand = true };
                command.AddParam(Layers.BroadcastData_0x02BA, args);
                var result = await CoreService.Current.Async_SendCommand(Layers.BroadcastData_0x02BA, command, _cts, 1500);

                var crc = result.Get(Layers.BroadcastData_0x02BA, -1);
                // A mismatch leaves the current chunk in place, so the same chunk is sent again
                // after a one-second pause.
                if (chunk.Crc != crc) // crc not ok -> try again
                {
                    Logger.Error(TAG, "crc not ok");
                    await Task.Delay(1000, _cts.Token);
                    continue;
                }

                Logger.Info(TAG, "crc ok");

                j = 0; // reset j for the next chunk

                // Moves on only after the echoed CRC matched.
                data.Chunks.MoveToNextChunk();
            }

            // sending finished, wait for completion

            while (true)
            {
                // The one-second wait comes before each poll. This loop has no attempt limit and
                // ends only on idle, a null status or cancellation.
                await Task.Delay(1000, _cts.Token);

                var command = new BoxCommand { IsNoTargetCommand = true };
                command.AddParam(Layers.BroadcastStatus_0x02B9, null);
                var result = await CoreService.Current.Async_SendCommand(Layers.BroadcastStatus_0x02B9, command, _cts, 1500);
                var value = result.Get(Layers.BroadcastStatus_0x02B9);
                Logger.Info(TAG, "value:" + value);

                var status = BroadcastStatus.FromString(value);
                if (status == null) throw new Exception("status is null");
                if (status.Idle) break;

                // The progress read from the status value is published as it stands.
                var progress = BroadcastStatus.GetBroadcastProgress(value);
                Logger.Info(TAG, $"progress:{progress}");
                OnProgress(progress);
            }
        }

        /// <summary>
        /// Fire-and-forget stop command; its reply is not read.
        /// </summary>
        private void SendStop()
        {
            var command = new BoxCommand { IsNoTargetCommand = true };
            command.AddParam(Layers.BroadcastStop_0x02BB, null);
            CoreService.Current.SendCommand(command, true);
        }

        /// <summary>
        /// Publishes a LayersBroadcast message: 0 at start, the box-reported value while waiting,
        /// and 100 when the run ends.
        /// </summary>
        private void OnProgress(int progress)
        {
            Logger.Info(TAG, $"progress:{progress}");
            SelmerelMessaging.Current.Send(new LayersBroadcast(progress));
        }
    }
}
