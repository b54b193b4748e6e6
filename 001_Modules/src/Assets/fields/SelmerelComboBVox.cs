/*
 * Builds a combo box whose choices are the DmxAcFailure values, each with a localized label except
 * NotAvailable, which shows a fixed placeholder; the dictionary is handed to the base TextComboBox
 * through its Data property.
 */
using Selmerel.Components;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// DmxAcFailureComboBox
    /// </summary>
    public class DmxAcFailureComboBox : TextComboBox<DmxAcFailure>
    {
        /// <summary>
        /// DmxAcFailureComboBox
        /// </summary>
        public DmxAcFailureComboBox()
        {
            AutomationId = "dmx_ac_failure";
            // Labels are read from Localization.Current once, when the box is constructed.
            Data = new System.Collections.Generic.Dictionary<DmxAcFailure, string>
            {
                { DmxAcFailure.NotAvailable,      "--" },
                { DmxAcFailure.Ignore,            Localization.Current.dmx_settings_on_ac_failure_option_ignore },
                { DmxAcFailure.EmergencyState,    Localization.Current.dmx_settings_on_failure_emergency_light  },
                { DmxAcFailure.Blackout,          Localization.Current.dmx_settings_on_failure_blackout         },
                { DmxAcFailure.ReturnToOutOfBox,  Localization.Current.dmx_settings_on_failure_power_off        }
            };
        }
    }
}
