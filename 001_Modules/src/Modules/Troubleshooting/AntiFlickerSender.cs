/*
 * Builds and sends anti-flicker settings as one command: an optional high-speed flag, plus the
 * frequency and fps as scaled integers.
 */
namespace JaldaLin
{
    public static class AntiFlickerSender
    {
        public static void SendPwm(PwmData data)
        {
            var cmd = CreateCommand(data);
            CoreService.Current.SendCommand(cmd, true, 0);
        }

        public static BoxCommand CreateCommand(PwmData data)
            //AntiFlicker Freq: Zoom factor 32768
            //AntiFlicker Fps: Zoom factor 32768
        {
            var command = new BoxCommand();
            // HighSpeed is sent, as "1" or "0", only when it has a value.
            if (data.HighSpeed.HasValue)
                command.AddParam(2069, data.HighSpeed.Value ? "1" : "0");
            // Each value is multiplied by 0x8000 and truncated, so a Freq of 1.5 becomes 49152.
            command.AddParam(2060, (int)(data.Freq * 0x8000));
            command.AddParam(2063, (int)(data.Fps * 0x8000));
            return command;
        }
    }
}
