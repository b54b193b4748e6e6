/*
 * Fills a text combo box with the DMX-failure behaviours. `Undefined` shows as "--" and each other
 * value shows its localized caption; `AutomationId` tags the control for UI automation.
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public class DmxFailureComboBox : TextComboBox<DmxFailure>
    {
        public DmxFailureComboBox()
        {
            AutomationId = "dmx_failure";
            Data = new Dictionary<DmxFailure, string>
            {
                {DmxFailure.Undefined, "--"},
                {DmxFailure.Hold, Localization.Current.dmx_settings_on_failure_hold},
                {DmxFailure.Emergency, Localization.Current.dmx_settings_on_failure_emergency_light},
                {DmxFailure.Blackout, Localization.Current.dmx_settings_on_failure_blackout},
                {DmxFailure.Standalone, Localization.Current.dmx_settings_on_failure_standalone}
            };
        }
    }
}
