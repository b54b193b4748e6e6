/*
 * Drives a peripheral firmware update for the UI. Prepare stores the firmware and readies the
 * transfer object, Start and Stop are passed on to it, and incoming device data reaches it through
 * OnDataReceived. The transfer reports back through OnTransferProgress, OnTransferFormatting and
 * OnTransferFinish, which are forwarded to the single registered listener, if there is one. The
 * firmware is kept from Prepare until the finish callback, and an update counts as in progress
 * whenever the transfer is not Idle.
 */
using System.Diagnostics;

namespace JaldaLin
{
    public class PeripheralFirmwareUploader
    {
        const string TAG = "PeripheralUpdate/PeripheralFirmwareUploader";

        readonly CoreService _service;
        readonly PeripheralFirmwareTransfer _transfer;
        IPeripheralFirmwareUploadListener _listener;

        ProductFirmware _currentFirmware;

        public bool IsUpdateInProgress => _transfer.State != PeripheralFirmwareTransfer.States.Idle;

        public PeripheralFirmwareUploader(CoreService service)
        {
            Logger.Info(TAG);

            _service = service;

            _transfer = new PeripheralFirmwareTransfer(_service, this);
        }

        public string GetCurrentUpdateInfo()
        {
            Logger.Info(TAG);

            var curVer = CoreService.Current.FirmwareVersion;
            var updVer = _currentFirmware.Version;

            return string.Format("{0} {1} {2} {3}", Localization.Current.box_update_from, curVer, Localization.Current.box_update_to, updVer);
        }

        public void SetListener(IPeripheralFirmwareUploadListener listener)
        {
            Logger.Info(TAG);

            // Setting a listener over an existing one, or clearing it when none is set, breaks
            // into an attached debugger; the new value is stored in either case.
            if (_listener != null && listener != null)
            {
                Debugger.Break();
            }

            if (_listener == null && listener == null)
            {
                Debugger.Break();
            }

            _listener = listener;
        }

        public bool Prepare(ProductFirmware firmware)
        {
            if (firmware == null)
            {
                Logger.Error(TAG, "firmware == null");
                Debugger.Break();
                return false;
            }

            Logger.Info(TAG, "version:" + firmware.Version.VersionStringUser);

            // A Prepare while a transfer is running is refused and keeps the current firmware.
            if (IsUpdateInProgress)
            {
                Debugger.Break();
                return false;
            }

            // The firmware is stored before the transfer's own Prepare, so it stays set even when
            // that step returns false.
            _currentFirmware = firmware;

            if (!_transfer.Prepare(_currentFirmware))
            {
                return false;
            }

            return true;
        }

        public void Start()
        {
            Logger.Info(TAG);

            _transfer.Start();
        }

        public void Stop(PeripheralFirmwareUploadResult result)
        {
            Logger.Info(TAG, $"result:{result}");

            _transfer.Stop(result);
        }

        public void OnTransferProgress(int progress, int size)
        {
            // Progress values 1 and 5 are not passed to the listener; every other value is.
            if (progress == 1)
            {
                return;
            }

            if (progress == 5)
            {
                return;
            }

            OnProgress(progress, size);
        }

        public void OnTransferFormatting(int progress)
        {
            Logger.Info(TAG, $"progress:{progress}");

            OnFormatting(progress);
        }

        public void OnTransferFinish(PeripheralFirmwareUploadResult result)
        {
            Logger.Info(TAG, $"result:{result}");

            // Because the firmware is cleared here, GetCurrentUpdateInfo needs a new Prepare
            // before it can be called again.
            _currentFirmware = null;

            OnFinish(result);
        }

        public void SendRebootCommand()
        {
            Logger.Info(TAG);

            _service.SendRawString("s1100=REBOOT\n");
        }

        void OnProgress(int progress, int size)
        {
            _listener?.OnProgress(progress, size);
        }

        void OnFormatting(int progress)
        {
            Logger.Info(TAG, $"progress:{progress}");

            _listener?.OnFormatting(progress);
        }

        void OnFinish(PeripheralFirmwareUploadResult result)
        {
            Logger.Info(TAG, $"result:{result}");

            _listener?.OnFinish(result);
        }

        public void OnDataReceived(int param, string value)
        {
            Logger.Info(TAG, $"param:{param}, value:{value}");

            _transfer?.OnDataReceived(param, value);
        }

        public void DebugFlashFormat()
        {
            Logger.Info(TAG);

            _transfer?.DebugFlashFormat();
        }
    }
}
