/*
 * Schedules automatic reconnection to the last connected bridge after a delay that grows with the
 * number of attempts. Start waits, counts the attempt and calls
 * BridgeConnector.ConnectFromReconnector; the CancellationTokenSource field allows only one
 * pending attempt and lets Stop cancel it. Reset saves and clears the count after a success, and
 * OnRebooting sets a marker count that gives one long wait. Start must be called again for each
 * new attempt.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin {
    public class BridgeReconnector {
        const string TAG = "Connection/BridgeReconnector";
        /// <summary>
        /// Used both as the marker count set by OnRebooting and as the 10,000 ms delay for attempts
        /// 20 to 49.
        /// </summary>
        const int RECONNECT_REBOOT_TRYCOUNT = 10000;

        CancellationTokenSource _cts;
        int _reconnectTryCount;

        public int ReconnectTryCountLast { get; private set; }

        public BridgeReconnector ()
        {
            Logger.Info (TAG);
        }

        /// <summary>
        /// Does nothing in offline mode, when Bluetooth is not required or while another attempt is
        /// pending. Cancellation through Stop ends the wait quietly.
        /// </summary>
        public async void Start ()
        {
            Logger.Info (TAG);
            CancellationTokenSource cts = null;

            try {
                var offline = SelmerelPref.offline_mode;
                Logger.Info (TAG, $"offline:{offline}, _reconnectTryCount:{_reconnectTryCount}");
                if (offline)
                    return;

                var bluetoothRequired = CoreService.Current.IsBluetoothRequired ();
                Logger.Info (TAG, $"bluetoothRequired:{bluetoothRequired}");
                if (!bluetoothRequired)
                    return;

                if (_cts != null)
                    return;

                cts = new CancellationTokenSource ();
                _cts = cts;

                int d = GetReconnectDelay ();
                Logger.Info (TAG, $"_reconnectTryCount:{_reconnectTryCount} delay:{d}");

                await Task.Delay (d, _cts.Token);

                _reconnectTryCount++;

                // TryConnect reads _cts, which is still this call's source because only the
                // finally block clears it.
                await TryConnect ();

                return;
            } catch (TaskCanceledException) {
                return;
            } catch (Exception e) {
                Logger.Error (TAG, e);
                return;
            } finally {
                // Clears the field only if it still holds this call's source, so a newer attempt's
                // source is kept.
                if (_cts == cts)
                    _cts = null;
            }
        }

        public void Stop ()
        {
            Logger.Info (TAG);
            // The cancelled attempt clears _cts itself in its finally block, so Start can then run
            // again.
            _cts?.Cancel ();
        }

        public void Reset ()
        {
            Logger.Info (TAG);
            // Keeps the count reached before reconnecting so it stays readable after the reset.
            ReconnectTryCountLast = _reconnectTryCount;
            _reconnectTryCount = 0;
        }

        public void OnRebooting ()
        {
            Logger.Info (TAG);
            _reconnectTryCount = RECONNECT_REBOOT_TRYCOUNT;
        }

        async Task TryConnect ()
        {
            Logger.Info (TAG);
            Bridge bridge = BridgeService.Current.GetLastConnectedBridge ();
            Logger.Info (TAG, $"bridge:{bridge}");

            if (bridge == null) {
                // With no last bridge, this cancels its own source, which the finally block in
                // Start then clears.
                Stop ();
                return;
            }

            await BridgeConnector.ConnectFromReconnector (bridge, _cts.Token);
        }

        /// <summary>
        /// Delay in ms by attempt count: 0 gives 1978, 1–4 give 2000, 5–19 give 5000, 20–49 give
        /// 10000, and others give 30000.
        /// </summary>
        int GetReconnectDelay ()
        {
            Logger.Info (TAG, $"_reconnectTryCount:{_reconnectTryCount}");

            if (_reconnectTryCount == 0)
                return 1978;
            if (_reconnectTryCount < 5)
                return 2000;
            if (_reconnectTryCount < 20)
                return 5000;

            if (_reconnectTryCount < 50)
                return RECONNECT_REBOOT_TRYCOUNT;

            // After OnRebooting, the count 10000 gives a 45,000 ms wait and is reset to 20. Start
            // then raises it to 21, so the next delay is 10,000 ms.
            if (_reconnectTryCount == RECONNECT_REBOOT_TRYCOUNT) {
                _reconnectTryCount = 20;
                return 45000;
            }

            return 30000;
        }
    }
}
