using System.Text;

namespace JaldaLin
{
    /// <summary>
    /// Text or binary telegrams to the bridge: with bin mode on, a request line goes out as BinSendStringConverter's
    /// compressed parameters; otherwise as its ASCII text. Replies are XML text either way.
    /// </summary>
    public static class BinModeHelper
    {
        // the first bridge firmware whose bin mode handles every telegram right
        public static readonly FirmwareVersion VersionMinBinModeCorrect_5_7_23 = new FirmwareVersion(5, 7, 23);

        private static bool _enabled;

        public static BinModeStates State { get; private set; } = BinModeStates.Unknown;

        public static bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                State = value ? BinModeStates.Activated : BinModeStates.Deactivated;
            }
        }

        public static void Reset()
        {
            _enabled = false;
            State = BinModeStates.Unknown;
        }

        public static byte[] EncodeTelegram(string request)
        {
            return _enabled ? BinSendStringConverter.Convert(request) : Encoding.ASCII.GetBytes(request);
        }

        public static string DecodeTelegram(byte[] data)
        {
            return data == null ? null : Encoding.ASCII.GetString(data);
        }
    }
}
