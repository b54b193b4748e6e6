/*
 * Picks the image file name shown for each external battery type through one static switch that
 * keeps no state.
 */
using Selmerel.SelmerelCore;

namespace JaldaLin
{
    /// <summary>
    /// Maps an external battery type to its image.
    /// </summary> 

    public class ExternalBatteryStateHelper
    {
        public static string StateToImage(intext_batt_type_e type)
        {           
            switch (type)
            {
                case intext_batt_type_e.INTEXT_BATT_TYPE_NONE:
                    return "ext_battery_empty.png";
                case intext_batt_type_e.INTEXT_BATT_TYPE_SMALL:
                    return "ext_battery_small.png";
                case intext_batt_type_e.INTEXT_BATT_TYPE_LARGE:
                    return "ext_battery_large.png";
                // Any other value, including an enum member added later, yields null, so callers
                // must cope with having no image.
                default:
                    return null;
            }            
        }
    }
}
