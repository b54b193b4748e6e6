/*
 * Runs an antenna test on the center target. Start stops transmit, sends a setup command, then
 * alternates two colors every 500 ms on a timer. Stop ends the timer, then sends a closing command
 * and stops transmit.
 */
using System.Threading;

namespace JaldaLin
{
    public static class AntennaTestSender
    {
        private static bool _timerTick;
        private static Timer _timer;

        public static void Start()
        {
            var cmd = new BoxCommand();
            cmd.AddParam(6, 0);
            cmd.AddParam(12, 0);
            cmd.AddParam(13, 255);
            cmd.AddParam(14, 0);
            cmd.AddParam(8, 0);
            cmd.AddParam(805, SpeedConvert.To16bit(100));
            cmd.AddParam(5, 100);
            cmd.AddParam(38, 0);
            cmd.AddParam(2030, -30);
            cmd.AddTarget(TargetFactory.Create(TargetTypes.Center)); // only center
            CoreService.Current.StopTransmit(true, 0);
            CoreService.Current.SendCommand(cmd, true, 0);

            StartTimer();
        }

        public static void Stop()
        {
            StopTimer();

            var cmd = new BoxCommand();
            cmd.AddParam(10001, 100);
            cmd.AddParam(2030, 14);
            cmd.AddTarget(TargetFactory.Create(TargetTypes.Center)); // only center
            CoreService.Current.SendCommand(cmd, true, 0);
            CoreService.Current.StopTransmit(true, 0);
        }

        private static void StartTimer()
        {
            // Any earlier timer is disposed first, so calling Start again leaves only one timer
            // running.
            StopTimer();

            _timerTick = true;
            // The first send fires at once (due time 0), then every 500 ms on a thread-pool
            // thread.
            _timer = new Timer((a) => SendRGB(), null, 0, 500);
        }

        private static void StopTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private static void SendRGB()
        {
            // When _timerTick is true, parameters 12, 13 and 14 get 255, 0, 255; when it is false,
            // they get 0, 255, 0. The flag flips after each send.
            int r = _timerTick ? 255 : 0;
            int g = _timerTick ? 0 : 255;
            int b = _timerTick ? 255 : 0;
            var cmd = new BoxCommand();
            cmd.AddParam(12, r);
            cmd.AddParam(13, g);
            cmd.AddParam(14, b);
            cmd.AddTarget(TargetFactory.Create(TargetTypes.Center));
            CoreService.Current.SendCommand(cmd, true, 0);

            _timerTick = !_timerTick;
        }
    }
}
