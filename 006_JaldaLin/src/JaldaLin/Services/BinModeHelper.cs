using System.Text;

namespace JaldaLin
{
    // Text mode (the default over Bluetooth) passes the command line through as ASCII; bin mode packs it with
    // BinSendStringConverter.
    public static class BinModeHelper
    {
        private const string TAG = "Connection/BinModeHelper";

        public static bool Enabled { get; set; }

        public static BinModeStates State => Enabled ? BinModeStates.Activated : BinModeStates.Deactivated;

        public static void Reset()
        {
            Logger.Info(TAG);
            Enabled = false;
        }

        public static byte[] EncodeTelegram(string request)
        {
            return Enabled ? BinSendStringConverter.Convert(request) : Encoding.ASCII.GetBytes(request);
        }

        public static string DecodeTelegram(byte[] data)
        {
            return data == null ? null : Encoding.UTF8.GetString(data);
        }
    }
}
