/*
 * Uploads the serialized layers to the device as a timed state machine: Idle, Starting,
 * WaitingForId, SendingChunks, Finishing, then Idle again. RunBroadcast builds the chunk data and
 * sends the start command. Each OnState call, scheduled through RunState delays, sends one command
 * for the current state. OnDataReceived handles the device's replies, moving the state forward and
 * rescheduling OnState. Start must be called before RunBroadcast, or the broadcast fails at once.
 * Every end goes through OnBroadcastFinished, which returns to Idle, stamps IdleTimeStamp and
 * reports the result to the listener.
 */
using System;

namespace JaldaLin
{
    public class LayersBroadcaster : DataBroadcaster
    {
        /// <summary>
        /// Holds the chunks and broadcast id of the running upload, and is null while Idle.
        /// </summary>
        private LayersBroadcastData _data;
        public LayersBroadcastStates State;
        public ILayersBroadcastListener Listener;
        /// <summary>
        /// Environment.TickCount in milliseconds at the moment the device's broadcast id was
        /// accepted and the chunk upload began.
        /// </summary>
        public int SendingChunksTimeStamp { get; private set; }
        public int IdleTimeStamp { get; private set; }

        /// <summary>
        /// Set by Start and cleared by Stop. RunBroadcast refuses to run without it, and
        /// OnBroadcastFinished sends the stop command only while it is set.
        /// </summary>
        private bool _started;
        private LayersBroadcastResult _lastResult;

        public LayersBroadcaster(CoreService service) : base(service)
        {
            Reset();
        }

        public bool IsNotIdle
        {
            get { return State != LayersBroadcastStates.Idle; }
        }

        public void Start()
        {
            _started = true;
        }

        /// <summary>
        /// _started is cleared before cancelling, so Stop finishes as Cancelled without sending the
        /// stop command to the device. CancelBroadcast on a started, non-idle broadcast does send
        /// it.
        /// </summary>
        public void Stop()
        {
            _started = false;
            CancelBroadcast();
        }

        private void Reset()
        {
            State = LayersBroadcastStates.Idle;
            _data = null;
        }

        private void ChangeState(LayersBroadcastStates state)
        {
            State = state;
            OnStateChanged();
        }

        public void RunBroadcast()
        {
            var bytes = LayersSerializer.SerializeLayers();
            // An empty serialization ends with Success straight away and sends nothing. The
            // default listener is only assigned in the byte overload, so on this path OnFinish
            // reaches only a listener set beforehand.
            if (bytes.Length == 0)
            {
                // no layers are available to broadcast, so notify listener that job is done
                OnBroadcastSuccess();
                return;
            }
            RunBroadcast(bytes);
        }

        private void RunBroadcast(byte[] bytes)
        {
            if (Listener == null)
            {
                ILayersBroadcastListener defaultListener = new LayersBroadcastListener();
                Listener = defaultListener;
            }

            // When not started, the run is reported as Failed. The state is still Idle here, so no
            // stop command goes out.
            if (!_started)
            {
                OnBroadcastFailed();
                return;
            }

            _data = LayersBroadcastData.Create(bytes);

            ChangeState(LayersBroadcastStates.Starting);

            Listener?.OnStart();

            OnState();
            RunState(1000);
        }

        public void CancelBroadcast()
        {
            OnBroadcastFailed(true);
        }

        private void OnBroadcastSuccess()
        {
            OnBroadcastFinished(LayersBroadcastResult.Success);
        }

        private void OnBroadcastFailed(bool cancelled = false)
        {
            var result = cancelled ? LayersBroadcastResult.Cancelled : LayersBroadcastResult.Failed;
            OnBroadcastFinished(result);
        }

        private void OnBroadcastFinished(LayersBroadcastResult result)
        {
            // The device is told to stop only for a failed or cancelled run that had left Idle. A
            // success, or a run that never started, sends nothing.
            if (_started && IsNotIdle && result != LayersBroadcastResult.Success)
            {
                LayersCommander.SendStopBroadcastLayersWithStatus();
            }

            if (_data != null)
            {
                _data = null;
            }

            // State goes to Idle before OnFinish, so the listener already sees IsNotIdle as false.
            ChangeState(LayersBroadcastStates.Idle);
            IdleTimeStamp = Environment.TickCount;

            Listener?.OnFinish(result);
        }

        protected override void OnState()
        {
            Console.WriteLine($"OnState for {State}");

            if (IsNotIdle)
            {
                // When CanRunState(20) refuses another step for the current state, the whole
                // broadcast fails.
                if (!CanRunState(20))
                {
                    OnBroadcastFailed();
                    return;
                }
            }

            switch (State)
            {
                case LayersBroadcastStates.Starting:
                    {
                        // Sends the total size and CRC32 of the chunks, then polls for the
                        // broadcast id every second.
                        LayersCommander.SendStartBroadcastLayersWithStatus(_data.Chunks.ChunksSize, _data.Chunks.ChunksCrc32);
                        ChangeState(LayersBroadcastStates.WaitingForId);
                        RunState(1000);
                        break;
                    }

                case LayersBroadcastStates.WaitingForId:
                    {
                        LayersCommander.SendBroadcastLayersStatus();
                        RunState(1000);
                        break;
                    };

                case LayersBroadcastStates.SendingChunks:
                    {
                        // A null current chunk means every chunk was acknowledged. The upload
                        // moves to Finishing and polls status every 4 s.
                        var chunk = _data.Chunks.GetCurrentChunk();
                        if (chunk == null)
                        {
                            ChangeState(LayersBroadcastStates.Finishing);
                            RunState(4000);
                            break;
                        }
                        
                        OnDebug($"Upload Chunk {_data.Chunks.CurrentChunkIndex} of {_data.Chunks.ChunkCount}, crc={chunk.Crc}");
                        // The cursor advances only when OnDataReceived gets this chunk's matching
                        // CRC. If no reply arrives within 2 s, the same chunk is sent again.
                        LayersCommander.SendBroadcastLayerData(_data.BroadcastId, chunk);
                        RunState(2000);
                        break;
                    };

                case LayersBroadcastStates.Finishing:
                    {
                        // A GetStateTime above 600000 ms fails the broadcast.
                        if (GetStateTime() > 600000) // cease retrying after 10min
                        {
                            OnBroadcastFailed();
                            return;
                        }
                        LayersCommander.SendBroadcastLayersStatus();
                        RunState(4000);
                        break;
                    };

                default:
                    {
                        throw new Exception("unknown state");
                    }

                case LayersBroadcastStates.Idle:
                    break;
            }
        }

        public void OnDataReceived(int name, string value)
        {
            OnDebug($"OnDataReceived: name={name}, value={value}");

            switch (State)
            {
                case LayersBroadcastStates.WaitingForId:
                    {
                        if (name == BroadcastStatus.Id)
                        {
                            StopState();
                            var id = BroadcastStatus.GetBroadcastId(value);
                            // An id of 0 or less stays in WaitingForId, and the RunState(500)
                            // below polls again sooner than the usual second.
                            if (id > 0)
                            {
                                _data.StartUploadingChunks(id);
                                ChangeState(LayersBroadcastStates.SendingChunks);
                                SendingChunksTimeStamp = Environment.TickCount;
                            }
                            RunState(500);
                        }
                        break;
                    }

                case LayersBroadcastStates.SendingChunks:
                    {
                        // A CRC matching the current chunk is stored as LastReceivedCrc, and the
                        // next chunk goes out in 500 ms. A CRC equal to LastReceivedCrc means the
                        // device still reports the previous chunk, so the current one is resent in
                        // 1000 ms. Any other value waits 2000 ms without resetting the retry
                        // count.
                        if (name == BroadcastStatus.Crc || name == BroadcastStatus.Crc2) // chunk is crc-done
                        {
                            StopState();

                            OnDebug($"parse crc..");
                            var crc = DataChunk.ParseCrc(value);
                            OnDebug($"get current chunk..");
                            var chunk = _data.Chunks.GetCurrentChunk();
                            if (chunk == null)
                            {
                                RunState(1000);
                                break;
                            }
                            if (crc == chunk.Crc)
                            {
                                OnDebug($"crc ok...");
                                _data.Chunks.LastReceivedCrc = crc;
                                _data.Chunks.MoveToNextChunk();
                                OnDebug($"Moved to next chunk");
                                ResetStateRetryCount();
                                RunState(500);
                                break;
                            }
                            if (crc == _data.Chunks.LastReceivedCrc)
                            {
                                OnDebug($"LAST CRC ERROR crc={crc}");
                                ResetStateRetryCount();
                                RunState(1000);
                                break;
                            }
                            OnDebug($"crc bad...");
                            RunState(2000);
                            break;
                        }

                        // Id replies during the upload only report progress and leave the pending
                        // resend scheduled.
                        if (name == BroadcastStatus.Id)
                        {
                            var progress = BroadcastStatus.GetBroadcastProgress(value);
                            Listener?.OnProgress(progress, value);
                            break;
                        }

                        System.Diagnostics.Debugger.Break();
                        break;
                    }

                case LayersBroadcastStates.Finishing:
                    {
                        if (name == BroadcastStatus.Id)
                        {
                            StopState();
                            ResetStateRetryCount();
                            var progress = BroadcastStatus.GetBroadcastProgress(value);
                            OnProgress(progress, value);
                            // At 100 percent, a discovery command is sent and the broadcast ends
                            // as success. A lower value polls again in one second.
                            if (progress == 100)
                            {
                                _service.SendDiscoveryCommand(0);
                                OnBroadcastSuccess();
                            }
                            else
                            {
                                RunState(1000);
                            }
                        }
                        break;
                    }
            }
        }

        private void OnProgress(int percent, string info)
        {
            Listener?.OnProgress(percent, info);
        }
        private void OnDebug(string info)
        {
            Console.WriteLine(info);
        }
    }
}
