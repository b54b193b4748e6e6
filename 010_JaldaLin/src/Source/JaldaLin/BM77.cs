/*
 * Holds Bluetooth Low Energy identifiers as string constants. The four-character values are short
 * UUIDs for the standard Generic Access and Device Information services and their characteristics.
 * The long values are full 128-bit UUIDs for a proprietary service. BleUuid.GetUuid expands the
 * short forms to full length, so that both kinds compare alike.
 */
namespace JaldaLin
{
    public class BM77
    {
        /// <summary>
        /// Four-character values are 16-bit assigned numbers; GetUuid turns 180A into
        /// 0000180a-0000-1000-8000-00805f9b34fb.
        /// </summary>
        public const string UUIDSTR_GAP_SERVICE = "1800";
        public const string UUIDSTR_DEVICE_INFO_SERVICE = "180A";

        public const string UUIDSTR_MANUFACTURE_NAME_CHAR = "2A29";
        public const string UUIDSTR_MODEL_NUMBER_CHAR = "2A24";
        public const string UUIDSTR_SERIAL_NUMBER_CHAR = "2A25";
        public const string UUIDSTR_HARDWARE_REVISION_CHAR = "2A27";
        public const string UUIDSTR_FIRMWARE_REVISION_CHAR = "2A26";
        public const string UUIDSTR_SOFTWARE_REVISION_CHAR = "2A28";
        public const string UUIDSTR_SYSTEM_ID_CHAR = "2A23";
        public const string UUIDSTR_IEEE_11073_20601_CHAR = "2A2A";

        public const string UUIDSTR_ISSC_PROPRIETARY_SERVICE = "49535343-FE7D-4AE5-8FA9-9FAFD205E455";
        public const string UUIDSTR_CONNECTION_PARAMETER_CHAR = "49535343-6DAA-4D02-ABF6-19569ACA69FE";
        public const string UUIDSTR_ISSC_TRANS_TX = "49535343-1E4D-4BD9-BA61-23C647249616";
        public const string UUIDSTR_ISSC_TRANS_RX = "49535343-8841-43F4-A8D4-ECBE34729BB3";
        public const string UUIDSTR_ISSC_MP = "49535343-ACA3-481C-91EC-D85E28A60318";
        public const string UUIDSTR_ISSC_AIR_PATCH_SERVICE = "49535343-C9D0-CC83-A44A-6FE238D06D33";
        public const string UUIDSTR_AIR_PATCH_CHAR = "49535343-ACA3-481C-91EC-D85E28A60318";
        /// <summary>
        /// Unlike the other constants, this is a plain key name, not a UUID.
        /// </summary>
        public const string ISSC_RestoreIdentifierKey = "ISSC_RestoreIdentifierKey";
    }
}
