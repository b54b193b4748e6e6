using System;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>
    /// The legacy (non-TalkBack) light update: while the user power-cycles the light, the bridge repeats the magic
    /// packet (s3000) that keeps the light in its loader; then the loaded file goes to it chunk by chunk
    /// (s3000=<offset x8><data hex>, answered in s3001 with the decimal CRC-16 of the chunk or ERROR...).
    /// </summary>
    public class LegacyUpdater : ILegacyUpdater
    {
        private const String TAG = "FirmwareUpdate/LegacyUpdater";
        private const int ChunkSize = 64;
        private static ILegacyUpdater _current;
        private LegacyContext _context;
        private CancellationTokenSource _cts;
        private readonly LegacyProgress _progress = new LegacyProgress();

        public static ILegacyUpdater Current => _current ?? (_current = new LegacyUpdater());

        public event Action<LegacyProgress> ProgressChanged;

        public bool IsWorking => _cts != null;

        public void LoadUpdate(LegacyContext context)
        {
            Logger.Info(TAG, $"prodId:{context?.ProdId}, hwRev:{context?.HwRev}, version:{context?.Version}");
            _context = context;
            _progress.State = LegacyState.UNKNOWN;
            _progress.BytesTotal = context?.Data?.Length ?? 0;
            _progress.BytesSent = 0;
            _progress.ErrorMessage = null;
        }

        public bool ContextValid()
        {
            return _context?.Data != null && _context.Data.Length > 0;
        }

        public void SetProgress(int progress)
        {
            _progress.BytesSent = Math.Max(0, Math.Min(_progress.BytesTotal, progress * 1024));
            Notify();
        }

        public void StartMagicPacket()
        {
            Logger.Info(TAG);
            var cts = Begin(LegacyState.MAGIC_PACKET);
            Task.Run(async () =>
            {
                while (!cts.IsCancellationRequested)
                {
                    var command = new BoxCommand { IsNoTargetCommand = true };
                    command.AddParam(3000, $"MAGIC{_context.ProdId:X2}{_context.HwRev:X2}");
                    CoreService.Current.SendCommand(command, true);
                    await Task.Delay(500);
                }
            });
        }

        public void StopMagicPacket()
        {
            Logger.Info(TAG);
            End(LegacyState.UNKNOWN);
        }

        public void StartUpload()
        {
            Logger.Info(TAG, $"from:{_progress.BytesSent}");
            var cts = Begin(LegacyState.UPLOAD);
            Task.Run(() => Upload(cts));
        }

        public void StopUpload()
        {
            Logger.Info(TAG);
            if (_progress.State == LegacyState.UPLOAD)
            {
                End(LegacyState.STOPPED);
            }
        }

        private async Task Upload(CancellationTokenSource cts)
        {
            try
            {
                var data = _context.Data;
                var retries = 0;
                while (_progress.BytesSent < data.Length && !cts.IsCancellationRequested)
                {
                    var offset = _progress.BytesSent;
                    var size = Math.Min(ChunkSize, data.Length - offset);
                    var chunk = new byte[size];
                    Array.Copy(data, offset, chunk, 0, size);
                    var command = new BoxCommand { IsNoTargetCommand = true };
                    command.AddParam(3000, $"{offset:X8}{HexConvert.GetString(chunk, size)}");
                    command.AddParam(3001, null);
                    var response = await CoreService.Current.Async_SendCommand(3001, command, cts, 5000);
                    var status = response?.Get(3001);
                    if (status != null && status.StartsWith("ERROR"))
                    {
                        throw new Exception(status);
                    }
                    if (status == SelmerelUtils.Crc16(chunk, size).ToString())
                    {
                        _progress.BytesSent = offset + size;
                        retries = 0;
                        Notify();
                    }
                    else if (++retries > 10)
                    {
                        throw new Exception("Upload failed: no answer from the light");
                    }
                }
                if (!cts.IsCancellationRequested)
                {
                    End(LegacyState.FINISHED);
                }
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
                _progress.ErrorMessage = e.Message;
                End(LegacyState.ERROR);
            }
        }

        private CancellationTokenSource Begin(LegacyState state)
        {
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            _progress.State = state;
            Notify();
            return _cts;
        }

        private void End(LegacyState state)
        {
            _cts?.Cancel();
            _cts = null;
            _progress.State = state;
            Notify();
        }

        private void Notify()
        {
            ProgressChanged?.Invoke(_progress);
        }
    }
}
