using System;

namespace JaldaLin
{
    // The transfer of PeripheralFirmwareUploader: it runs the bridge flash protocol through the live BridgeUpdater
    // (BridgeUpdateTransfer) and reports progress and result back to the uploader.
    public class PeripheralFirmwareTransfer : IBridgeUpdateListener
    {
        private const string TAG = "PeripheralUpdate/PeripheralFirmwareTransfer";

        public enum States
        {
            Idle,
            Prepared,
            Transfer,
        }

        private readonly CoreService _service;
        private readonly PeripheralFirmwareUploader _uploader;
        private ProductFirmware _firmware;

        public States State { get; private set; }

        public PeripheralFirmwareTransfer(CoreService service, PeripheralFirmwareUploader uploader)
        {
            _service = service;
            _uploader = uploader;
        }

        public bool Prepare(ProductFirmware firmware)
        {
            Logger.Info(TAG, $"version:{firmware.Version.VersionStringUser}");
            if (BridgeUpdater.Current.IsWorking)
            {
                return false;
            }
            _firmware = firmware;
            State = States.Prepared;
            return true;
        }

        public void Start()
        {
            Logger.Info(TAG);
            State = States.Transfer;
            BridgeUpdater.Current.Start(this, _firmware);
        }

        public void Stop(PeripheralFirmwareUploadResult result)
        {
            Logger.Info(TAG, $"result:{result}");
            if (State == States.Transfer)
            {
                BridgeUpdater.Current.Cancel();
                return;
            }
            State = States.Idle;
            _uploader.OnTransferFinish(result);
        }

        public void OnDataReceived(int param, string value)
        {
            // the live transfer reads its answers through CoreService.Async_SendCommand
            Logger.Info(TAG, $"param:{param}, value:{value}");
        }

        public void DebugFlashFormat()
        {
            BridgeUpdater.Current.DebugFlashFormat();
        }

        void IBridgeUpdateListener.OnProgress(int progress, int size, string info)
        {
            _uploader.OnTransferProgress(progress, size);
        }

        void IBridgeUpdateListener.OnFormatting(int progress)
        {
            _uploader.OnTransferFormatting(progress);
        }

        void IBridgeUpdateListener.OnFinish(BridgeUpdateResult result)
        {
            BridgeUpdater.Current.Stop();
            State = States.Idle;
            _firmware = null;
            Enum.TryParse(result.ToString(), out PeripheralFirmwareUploadResult r);
            _uploader.OnTransferFinish(r == PeripheralFirmwareUploadResult.None ? PeripheralFirmwareUploadResult.Write : r);
        }
    }
}
