using System;

namespace JaldaLin
{
    /// <summary>
    /// The running broadcast of a task: its bridge id, stage and progress.
    /// </summary>
    public class FirmwareBroadcast
    {
        private const String TAG = "FirmwareBroadcast/FirmwareBroadcast";

        public ProductKey Key { get; set; }
        public FirmwareVersion Version { get; set; }
        public bool AutoReboot { get; set; }
        public uint BroadcastId { get; set; }
        public int RestoredChunkIndex { get; set; }
        public FirmwareBroadcastState State { get; private set; }
        public int BroadcastProgress { get; private set; }
        public int UploadProgress { get; private set; }
        public DataStopWatch<FirmwareBroadcastState> Watch { get; set; } = new DataStopWatch<FirmwareBroadcastState>();

        public void OnState(FirmwareBroadcastState state)
        {
            Logger.Info(TAG, $"state:{state}");
            State = state;
            Watch?.Stage(state);
        }

        public void OnBroadcastProgress(int broadcastProgress, int uploadProgress)
        {
            BroadcastProgress = broadcastProgress;
            UploadProgress = uploadProgress;
        }
    }
}
