/*
 * Combo box for picking an external battery mode.
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public class BatteryModeComboBox : TextComboBox<intext_batt_mode_e>
    {
        public BatteryModeComboBox()
        {
            AutomationId = "battery_mode";
            // Each mode maps to a fixed label. NONE shows "--", and the two priority modes read
            // "FIRST INT" and "FIRST EXT".
            Data = new Dictionary<intext_batt_mode_e, string>
            {
                {  intext_batt_mode_e.INTEXT_BATT_MODE_NONE, "--"},
                {  intext_batt_mode_e.INTEXT_BATT_MODE_OFF, "OFF" },
                {  intext_batt_mode_e.INTEXT_BATT_MODE_INTTHEN_EXT, "FIRST INT" },
                {  intext_batt_mode_e.INTEXT_BATT_MODE_EXT_THEN_INT, "FIRST EXT" },
                {  intext_batt_mode_e.INTEXT_BATT_MODE_ONLY_EXT, "ONLY EXT" },
                {  intext_batt_mode_e.INTEXT_BATT_MODE_ONLY_INT, "ONLY INT" }
            };
        }
    }
}
