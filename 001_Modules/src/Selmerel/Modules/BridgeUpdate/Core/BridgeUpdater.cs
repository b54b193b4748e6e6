/*
 * BridgeUpdateException carries the BridgeUpdateResult that the transfer code reports when it
 * stops. BridgeUpdater is a lazily created singleton that allows one transfer at a time. It starts
 * that transfer, forwards Cancel and the debug format request to it, and relays its progress,
 * formatting and finish callbacks to the current listener. Its state is only cleared by Stop,
 * which has to run before the next Start.
 */
using System;
using System.Diagnostics;

namespace JaldaLin
{
    public class BridgeUpdateException : Exception
    {
        public readonly BridgeUpdateResult Result;
        public BridgeUpdateException(BridgeUpdateResult result)
        {
            Result = result;
        }
    }

    public class BridgeUpdater
    {
        private const string TAG = "BridgeUpdate/BridgeUpdater";

        private static BridgeUpdater _current;
        public static BridgeUpdater Current
        {
            get
            {
                return _current ?? (_current = new BridgeUpdater());
            }
        }

        /// <summary>
        /// Stays true after the transfer reports its finish, until Stop clears _transfer.
        /// </summary>
        public bool IsWorking { get { return _transfer != null; } }

        private BridgeUpdateTransfer _transfer;
        private IBridgeUpdateListener _listener;

        private BridgeUpdater()
        {
            Logger.Info(TAG, "", ".ctor");
        }

        public void Start(IBridgeUpdateListener listener, ProductFirmware firmware)
        {
            Logger.Info(TAG, "", nameof(Start));
            // Throws on a second start while a listener or transfer is still held, and on a null
            // firmware.
            if (_listener != null || _transfer != null || firmware == null)
            {
                Debugger.Break();
                throw new Exception("_listener != null || _transfer != null || firmware == null");
            }
            Logger.Info(TAG, "version:" + firmware.Version.VersionStringUser, nameof(Start));
            _listener = listener;
            _transfer = new BridgeUpdateTransfer(this);
            _transfer.Start(firmware);
        }

        /// <summary>
        /// Clears the listener and transfer without cancelling; a transfer still running keeps
        /// calling back here, and those callbacks are dropped because _listener is null.
        /// </summary>
        public void Stop()
        {
            _listener = null;
            _transfer = null;
        }

        public void Cancel()
        {
            Logger.Info(TAG, "", nameof(Cancel));
            _transfer?.Cancel();
        }

        public void OnTransferProgress(int progress, int size, string info)
        {
            // Progress values of exactly 1 and 5 are not forwarded; every other value reaches the
            // listener.
            if (progress == 1 || progress == 5)
            {
                return;
            }
            OnProgress(progress, size, info);
        }

        public void OnTransferFormatting(int progress)
        {
            Logger.Info(TAG, $"progress:{progress}", nameof(OnTransferFormatting));
            OnFormatting(progress);
        }

        public void OnTransferFinish(BridgeUpdateResult result)
        {
            Logger.Info(TAG, $"result:{result}", nameof(OnTransferFinish));
            OnFinish(result);
        }

        private void OnProgress(int progress, int size, string info)
        {
            _listener?.OnProgress(progress, size, info);
        }

        private void OnFormatting(int progress)
        {
            Logger.Info(TAG, $"progress:{progress}", nameof(OnFormatting));
            _listener?.OnFormatting(progress);
        }

        private void OnFinish(BridgeUpdateResult result)
        {
            Logger.Info(TAG, $"result:{result}", nameof(OnFinish));
            _listener?.OnFinish(result);
        }

        public void DebugFlashFormat()
        {
            Logger.Info(TAG, "", nameof(DebugFlashFormat));
            _transfer?.DebugFlashFormat();
        }
    }
}
