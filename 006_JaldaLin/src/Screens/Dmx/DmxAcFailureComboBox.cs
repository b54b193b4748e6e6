/*
 * Combo box listing the AC power failure behaviours, each with its localized label, with None
 * shown as "--". The mapping is filled once in the constructor.
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public class DmxAcFailureComboBox : TextComboBox<DmxAcFailure>
    {
        public DmxAcFailureComboBox() : base()
        {
            Data = new Dictionary<DmxAcFailure, string>
            {
                { DmxAcFailure.None, "--" },
                { DmxAcFailure.Ignore, Localization.Current.dmx_settings_on_ac_failure_option_ignore },
                { DmxAcFailure.EmergencyLight, Localization.Current.dmx_settings_on_failure_emergency_light },
                { DmxAcFailure.Blackout, Localization.Current.dmx_settings_on_failure_blackout },
                { DmxAcFailure.PowerOff, Localization.Current.dmx_settings_on_failure_power_off }
            };
        }
    }
}
