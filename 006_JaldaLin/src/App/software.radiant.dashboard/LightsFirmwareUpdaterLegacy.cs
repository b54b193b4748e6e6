using System;
using System.IO;

namespace JaldaLin
{
    /// <summary>
    /// The legacy (non-TalkBack) light update as the 006 legacy pages drive it, run by the live LegacyUpdater:
    /// the loaded file, the magic packet, the chunked upload; its progress comes back as LightsFirmwareUpdateItemLegacy.
    /// </summary>
    public class LightsFirmwareUpdaterLegacy
    {
        private const String TAG = "FirmwareUpdate/LightsFirmwareUpdaterLegacy";
        private readonly CoreService _service;
        private float _progress;

        public event Action<LightsFirmwareUpdateItemLegacy> ProgressChanged;

        public LightsFirmwareUpdateItemLegacy Info { get; private set; } = new LightsFirmwareUpdateItemLegacy();

        public LightsFirmwareUpdaterLegacy(CoreService service)
        {
            _service = service;
            LegacyUpdater.Current.ProgressChanged += OnProgressChanged;
        }

        public void ProcessUpdate(Stream stream)
        {
            var context = LegacyLoader.LoadUpdate(stream);
            Logger.Info(TAG, $"prodId:{context.ProdId}, hwRev:{context.HwRev}, bytes:{context.Data.Length}");
            LegacyUpdater.Current.LoadUpdate(context);
            Info = new LightsFirmwareUpdateItemLegacy
            {
                ProdId = context.ProdId,
                HwRev = context.HwRev,
                Version = context.Version,
                BytesTotal = context.Data.Length
            };
        }

        public void StartMagicPacket() => LegacyUpdater.Current.StartMagicPacket();

        public void StopMagicPacket() => LegacyUpdater.Current.StopMagicPacket();

        public void StartUpload() => LegacyUpdater.Current.StartUpload();

        public void StopUpload() => LegacyUpdater.Current.StopUpload();

        // the slider's place (0..1 of the file), taken when the finger leaves the slider
        public void SetProgress(float progress)
        {
            _progress = progress;
        }

        public void LatchProgress()
        {
            LegacyUpdater.Current.SetProgress((int)(_progress * Info.BytesTotal / 1024));
        }

        public void Minus1KB()
        {
            LegacyUpdater.Current.SetProgress(Math.Max(0, Info.BytesTransmitted / 1024 - 1));
        }

        private void OnProgressChanged(LegacyProgress progress)
        {
            Info.BytesTotal = progress.BytesTotal;
            Info.BytesTransmitted = progress.BytesSent;
            Info.ErrorMessage = progress.ErrorMessage ?? "";
            Info.State = progress.State == LegacyState.UPLOAD ? FirmwareUpdateItemState.InProgress
                : progress.State == LegacyState.FINISHED ? FirmwareUpdateItemState.Finished
                : progress.State == LegacyState.ERROR ? FirmwareUpdateItemState.Failed : 0;
            ProgressChanged?.Invoke(Info);
        }
    }
}
