using System;

namespace JaldaLin
{
    /// <summary>
    /// One queued firmware broadcast of the scheduler: which product gets which version, and, once run, its result.
    /// </summary>
    public class FirmwareBroadcastTask : Xamarin.Forms.BindableObject
    {
        private const String TAG = "FirmwareBroadcast/FirmwareBroadcastTask";

        public ProductKey Key { get; }
        public FirmwareVersion Version { get; }
        public bool Overwrite { get; }
        public bool AutoReboot { get; }
        public FirmwareBroadcast Broadcast { get; set; }
        public FirmwareBroadcastResult Result { get; set; }

        public FirmwareBroadcastTask(ProductKey key, FirmwareVersion version, bool overwrite = false, bool autoReboot = true,
            bool useBridge = true, bool beta_allowAndroidFilesInIos = false)
        {
            Key = key;
            Version = version;
            Overwrite = overwrite;
            AutoReboot = autoReboot;
        }

        public string Info => $"Product:{Key}, Version:{Version?.VersionStringUser}, Overwrite:{Overwrite}, AutoReboot:{AutoReboot}";

        public void Refresh()
        {
            Logger.Info(TAG, ToString());
            OnPropertyChanged(nameof(Broadcast));
            OnPropertyChanged(nameof(Result));
        }

        public override string ToString()
        {
            return Info + (Result != null ? $", Error:{Result.ErrorMessage}" : "");
        }
    }
}
