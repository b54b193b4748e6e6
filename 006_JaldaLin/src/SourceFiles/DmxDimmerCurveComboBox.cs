/*
 * Offers the dimmer curve choices as a text combo box, mapping each curve value to its localized
 * label and showing Empty as "--".
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public class DmxDimmerCurveComboBox : TextComboBox<DmxDimmerCurve>
    {
        public DmxDimmerCurveComboBox()
        {
            // The labels are read once, from the current localization, when the box is built.
            Data = new Dictionary<DmxDimmerCurve, string>
            {
                { DmxDimmerCurve.Empty, "--" },
                { DmxDimmerCurve.Fast, Localization.Current.dmx_settings_dimmer_curve_fast },
                { DmxDimmerCurve.Standard, Localization.Current.dmx_settings_dimmer_curve_standard },
                { DmxDimmerCurve.Halogen, Localization.Current.dmx_settings_dimmer_curve_halogen },
                { DmxDimmerCurve.Theater, Localization.Current.dmx_settings_dimmer_curve_theater },
                { DmxDimmerCurve.Tv, Localization.Current.dmx_settings_dimmer_curve_tv },
            };
        }
    }
}
