/*
 * Maps an external battery type to an image file name. NONE, WB12050M and WB18090M are mapped, and
 * any other value returns null, so callers must handle a missing image.
 */
namespace JaldaLin
{
    public class ExternalBatteryStateHelper
    {
        public static string StateToImage(intext_batt_type_e type)
        {
            switch (type)
            {
                case intext_batt_type_e.INTEXT_BATT_TYPE_NONE:
                    return "ext_battery_empty.png";
                case intext_batt_type_e.INTEXT_BATT_TYPE_WB12050M:
                    return "ext_battery_small.png";
                case intext_batt_type_e.INTEXT_BATT_TYPE_WB18090M:
                    return "ext_battery_large.png";
                default:
                    return null;
            }
        }
    }
}
