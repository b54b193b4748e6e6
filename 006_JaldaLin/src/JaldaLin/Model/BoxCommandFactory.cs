/*
 * Turns a target into the text of a one-parameter box command that selects it. The target's Type
 * picks the key and the value, and the command is built as a BoxCommand and serialized with
 * GetString. Fixed selection codes go under key 2001, address and mask targets carry the target's
 * own value, and a Uuid target is written as eight hex digits. A Type not handled by the switch
 * leaves the command empty, so the result is an empty string.
 */
using System;
using System.Globalization;
using System.Text;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class BoxCommandFactory
    {
        /// <summary>
        /// Values sent under key 2001 for tapping and the remote factory-reset variants; G_U1234 is
        /// sent under key 99 for the All target.
        /// </summary>
        private const int TARGETSELECT_TAP = 4;
        private const int REMOTE_FRESET_SETTINGS_CRMX_7 = 7;
        private const int REMOTE_FRESET_SETTINGS_8 = 8;
        private const int REMOTE_FRESET_CRMX_9 = 9;
        private const int REMOTE_FRESET_BLUETOOTH_10 = 10;
        private const int REMOTE_FRESET_BT_CRMX_11 = 11;
        private const int REMOTE_FRESET_BT_SETTINGS_12 = 12;
        private const int REMOTE_FRESET_BT_SETTINGS_CRMX_13 = 13;
        private const int G_U1234 = 19;

        public static string BuildFromTarget(this ITarget target)
        {
            var command = new BoxCommand();
            switch (target.Type)
            {
                case TargetTypes.All:
                    command.AddParam(99, G_U1234);
                    break;
                case TargetTypes.Tapping:
                    command.AddParam(2001, TARGETSELECT_TAP);
                    break;
                case TargetTypes.TappingWithInfo:
                    // Writes TappingControl as two hex digits, then "00", then the info string.
                    // For example, TappingControl 5 gives "0500" followed by TappingInfoString.
                    command.AddParam(612, string.Format("{0:X2}{1:X2}", target.TappingControl, 0) + target.TappingInfoString);
                    break;
                case TargetTypes.RemoteFactoryResetSettingsCrmx_7:
                    command.AddParam(2001, REMOTE_FRESET_SETTINGS_CRMX_7);
                    break;
                case TargetTypes.RemoteFactoryResetSettings_8:
                    command.AddParam(2001, REMOTE_FRESET_SETTINGS_8);
                    break;
                case TargetTypes.RemoteFactoryResetCrmx_9:
                    command.AddParam(2001, REMOTE_FRESET_CRMX_9);
                    break;
                case TargetTypes.RemoteFactoryResetBluetooth_10:
                    command.AddParam(2001, REMOTE_FRESET_BLUETOOTH_10);
                    break;
                case TargetTypes.RemoteFactoryResetBluetoothCrmx_11:
                    command.AddParam(2001, REMOTE_FRESET_BT_CRMX_11);
                    break;
                case TargetTypes.RemoteFactoryResetBluetoothSettings_12:
                    command.AddParam(2001, REMOTE_FRESET_BT_SETTINGS_12);
                    break;
                case TargetTypes.RemoteFactoryResetBluetoothSetttingsCrmx_13:
                    command.AddParam(2001, REMOTE_FRESET_BT_SETTINGS_CRMX_13);
                    break;
                case TargetTypes.Set:
                    command.AddParam(88, target.SetAddress);
                    break;
                // MultiSet1 to MultiSet8 use the consecutive keys 620 to 627, each carrying the
                // target's SetMask.
                case TargetTypes.MultiSet1:
                    command.AddParam(620, target.SetMask);
                    break;
                case TargetTypes.MultiSet2:
                    command.AddParam(621, target.SetMask);
                    break;
                case TargetTypes.MultiSet3:
                    command.AddParam(622, target.SetMask);
                    break;
                case TargetTypes.MultiSet4:
                    command.AddParam(623, target.SetMask);
                    break;
                case TargetTypes.MultiSet5:
                    command.AddParam(624, target.SetMask);
                    break;
                case TargetTypes.MultiSet6:
                    command.AddParam(625, target.SetMask);
                    break;
                case TargetTypes.MultiSet7:
                    command.AddParam(626, target.SetMask);
                    break;
                case TargetTypes.MultiSet8:
                    command.AddParam(627, target.SetMask);
                    break;
                case TargetTypes.Product:
                    command.AddParam(84, target.ProdId);
                    break;
                case TargetTypes.Uuid:
                    // Special UUIDs go under 507 and others under 505. The value is padded to
                    // eight upper-case hex digits, so 0x1A2B gives "s505=00001A2B".
                    command.AddParam(target.IsSpecialUuid ? 507 : 505, string.Format(new CultureInfo("en-US"), $"{target.LightUuid:X8}"));
                    break;
            }

            // With a single key, GetString's reordering has no effect.
            return command.GetString();
        }
    }
}
