/*
 * Runs a self-rescheduling timer while the core service is connected: each tick polls the box for
 * its firmware version during Initializing, or for status info once Online, and then calls Start
 * again to schedule the next tick. The same tick counts idle ticks and disconnects when Bluetooth
 * is not required for too long, or when Initializing never gets a version. Ticks that end in a
 * disconnect, that find the box not connected, or that detect a reboot during Initializing return
 * without rescheduling, so polling stays stopped until Start is called again. Start counts runs,
 * and the count decides when the box clock is set.
 */
using System;
using System.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CoreServiceInformer
    {
        private const string TAG = "CoreServiceInformer/CoreServiceInformer";
        private readonly CoreService _service;
        private readonly SelmerelTimer _timer;
        /// <summary>
        /// Incremented on every Start and reset by Stop; SendInfoCommand uses it to choose when to
        /// send the clock.
        /// </summary>
        private int _runCounter;
        /// <summary>
        /// Number of consecutive ticks counted toward InfoConnectionTimeout; reset when
        /// disconnected, when Bluetooth is needed and Online, or by Stop.
        /// </summary>
        private int _disconnectCounter;

        public CoreServiceInformer(CoreService service)
        {
            Logger.Info(TAG, "", ".ctor");
            _service = service;
            _timer = new SelmerelTimer(TimerHandler);
        }

        public void Start()
        {
            int interval = Timings.CoreService.InfoInterval;
            Logger.Info(TAG, $"interval:{interval}", "Start");
            try
            {
                _runCounter++;
                _timer.Change(interval);
            }
            catch (Exception ex)
            {
                Logger.Error(TAG, ex, "", "Start");
            }
        }

        public void Stop()
        {
            Logger.Info(TAG, "", "Stop");
            try
            {
                _runCounter = 0;
                _disconnectCounter = 0;
                _timer.Stop();
            }
            catch (Exception)
            {
                Logger.Error(TAG, "", "Stop");
            }
        }

        /// <summary>
        /// While the box is updating, the tick only reschedules and skips both counting and
        /// polling. The limit is InfoConnectionTimeout / InfoInterval ticks: for example, 30000 /
        /// 5000 gives 6 ticks before disconnecting. The counter keeps running through Initializing
        /// even while Bluetooth is required, so a box that never reports its version is dropped.
        /// Other states such as VersionReceived or Offline send nothing but still reschedule.
        /// </summary>
        private void TimerHandler(object obj)
        {
            bool rebooting = AppControllerService.Rebooting;
            bool esp32 = AppControllerService.IsEsp32();
            bool connected = AppControllerService.IsConnected;
            CoreServiceState state = _service.State;
            bool updatingBox = _service.PeripheralUploader.IsUpdateInProgress;
            bool btRequired = _service.IsBluetoothRequired();
            Logger.Info(TAG, $">>>>>>>> rebooting:{rebooting}, esp32:{esp32}, connected:{connected}, state:{state}. updatingBox:{updatingBox}, btRequired:{btRequired}.");
            if (state == CoreServiceState.Initializing && rebooting)
            {
                Logger.Warn(TAG, "REBOOT DETECTED?. DISCONNECT!");
                AppControllerService.Disconnect();
                return;
            }
            if (!connected)
            {
                _disconnectCounter = 0;
                return;
            }
            if (updatingBox)
            {
                Start();
                return;
            }
            bool disconnect = false;
            if (!btRequired)
            {
                _disconnectCounter++;
                int maxCounts = Timings.CoreService.InfoConnectionTimeout / Timings.CoreService.InfoInterval;
                disconnect = _disconnectCounter >= maxCounts;
            }
            else if (state == CoreServiceState.Initializing)
            {
                _disconnectCounter++;
                int maxVersionCounts = Timings.CoreService.InfoConnectionTimeout / Timings.CoreService.InfoInterval;
                disconnect = _disconnectCounter >= maxVersionCounts;
            }
            else
            {
                _disconnectCounter = 0;
            }
            if (disconnect)
            {
                Logger.Info(TAG, "disconnect...");
                AppControllerService.Disconnect();
                return;
            }
            try
            {
                if (state == CoreServiceState.Online)
                {
                    if (TalkbackStatus.IsEnabled)
                    {
                        LightIdentifyHelper.UpdateLights();
                    }
                    SendInfoCommand();
                }
                else if (state == CoreServiceState.Initializing)
                {
                    SendVersionCommand();
                }
            }
            catch (Exception ex)
            {
                Tiamat.ShitHappens(ex);
            }
            Start();
        }

        /// <summary>
        /// Skips the query once a valid version is known; otherwise it queues param 1002, the same
        /// version query sent with the init commands.
        /// </summary>
        private void SendVersionCommand()
        {
            Logger.Info(TAG, "", "SendVersionCommand");
            if (App.Current.Service.FirmwareVersion.Valid)
            {
                Logger.Error(TAG, "App.Current.Service.FirmwareVersion.Valid", "SendVersionCommand");
                return;
            }
            var c = new BoxCommand{IsNoTargetCommand = true};
            c.AddParam(1002, null);
            _service.SendCommand(c);
        }

        /// <summary>
        /// When FirmwareVersion.Check(5, 7, 0) passes, a single param 127 asks for status;
        /// otherwise 1004, 1000 and 7004 are requested and AcksAvailable is set. Param 5011 is
        /// added while the standby flags are unknown, and 3001 when the legacy updater needs
        /// status. The clock goes out as Unix seconds in 16 hex digits on runs 6 to 9 and every
        /// 256th run. The nix.X() calls and the nix object passed to Tiamat.ShitHappens track
        /// progress through these steps. The dev flag DisableBoxInfo127 builds the command but
        /// never sends it.
        /// </summary>
        private void SendInfoCommand()
        {
            Logger.Info(TAG, "", "SendInfoCommand");
            var nix = new Nix();
            try
            {
                nix.X();
                var app = App.Current;
                nix.X();
                var service = app.Service;
                nix.X();
                var version = service.FirmwareVersion;
                nix.X();
                if (!version.Valid)
                {
                    Logger.Error(TAG, "!App.Current.Service.FirmwareVersion.Valid", "SendInfoCommand");
                    return;
                }
                nix.X();
                var c = new BoxCommand { IsNoTargetCommand = true };
                if (App.Current.Service.FirmwareVersion.Check(5, 7, 0))
                {
                    nix.X();
                    c.AddParam(127, null);
                }
                else
                {
                    nix.X();
                    c.AddParam(1004, null);
                    c.AddParam(1000, null);
                    c.AddParam(7004, null);
                    _service.AcksAvailable = true;
                }
                nix.X();
                if (!PowerSchemeHelper.StandbyOffValid)
                {
                    c.AddParam(5011, 2);
                }
                nix.X();
                if (!PowerSchemeHelper.StandbyOnValid)
                {
                    c.AddParam(5011, 1);
                }
                nix.X();
                if (_service.LightsUpdaterLegacy.IsStatusNeeded())
                {
                    c.AddParam(3001, null);
                }
                nix.X();
                if (_runCounter % 256 == 0 || (_runCounter > 5 && _runCounter < 10))
                {
                    long v = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
                    c.AddParam(2037, $"{v:X16}");
                }
                nix.X();
                if (c.Size <= 0)
                {
                    Debugger.Break();
                    return;
                }
                nix.X();
                if (App.Current.Features.Dev.DisableBoxInfo127)
                {
                    Logger.Warn(TAG, "App.Current.Features.Dev.DisableBoxInfo127");
                    return;
                }
                nix.X();
                _service.SendCommand(c);
                nix.X();
            }
            catch (Exception ex)
            {
                Tiamat.ShitHappens(ex, nix);
            }
        }
    }
}
