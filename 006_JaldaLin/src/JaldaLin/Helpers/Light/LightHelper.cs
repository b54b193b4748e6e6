/*
 * Builds a small bold-italic status caption for a light as a Xamarin.Forms FormattedString. It
 * picks one message by a fixed priority: powered off, then AC failure, then the active DMX input
 * source decoded from the light's raw input-select value. For the CRMX source it appends a second
 * span holding the radio link state. That span is red for any problem and uses the caller's text
 * color only when a signal level is shown. The one-argument overload passes the default theme text
 * color to the full version.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightHelper : Helper
    {
        /// <summary>
        /// Overload for callers happy with SelmerelColors.TextColor as the base color.
        /// </summary>
        public static FormattedString GetFormattedConnectionStatus(ILight light)
        {
            return GetFormattedConnectionStatus(light, SelmerelColors.TextColor);
        }

        public static FormattedString GetFormattedConnectionStatus(ILight light, Color textColor)
        {
            var formattedString = new FormattedString();
            // span1 is added before its text is known, so the string always holds this first span.
            // Each branch below only fills in its Text, and a source value that matches no case
            // leaves it with no text assigned.
            var span1 = new Span()
            {
                TextColor = textColor,
                FontSize = SelmerelSizes.Micro,
                FontAttributes = FontAttributes.Italic | FontAttributes.Bold
            };
            formattedString.Spans.Add(span1);

            if(!light.IsPoweredOn)
            {
                span1.Text = Localization.Current.lights_powered_off;
            }
            else if(!light.IsOnAC && (int)light.AcFailure >= 0 && light.AcFailure != DmxAcFailure.Ignore)
            {
                // Reached only when the light is on, is not on AC, and AcFailure is both
                // non-negative as an int and not Ignore. A negative AcFailure value, or Ignore,
                // falls through to the input-source text instead.
                span1.Text = Localization.Current.lights_ac_failed;
            }
            else
            {
                // The raw input-select value is decoded into a current source before matching. Raw
                // values 2 and 4 share the app-control text.
                switch (DmxInputSelect.FromInputSelectRaw(light.InputSelectRaw).CurrentSource)
                {
                    case DmxInputSelect.CRMX:
                        // The trailing ": " makes this prefix read as a label for the second span
                        // appended below.
                        span1.Text = $"{Localization.Current.lights_input_crmx}: ";
                        var spanCrmx = new Span()
                        {
                            TextColor = Color.Red,
                            FontSize = SelmerelSizes.Micro,
                            FontAttributes = FontAttributes.Italic | FontAttributes.Bold
                        };
                        // The first match wins. For example, a light that has CRMX installed, is
                        // unpaired, connected and has DMX shows the updating text even if it is
                        // also in standby. Standby is checked only after that, followed by
                        // pairing, signal and DMX checks in that order.
                        if(!light.IsCrmxInstalled)
                        {
                            spanCrmx.Text = Localization.Current.lights_input_crmx_not_supported;
                        }
                        else if(!light.IsCrmxPaired && light.IsCrmxConnected && light.IsCrmxDmxAvailable)
                        {
                            spanCrmx.Text = Localization.Current.lights_input_crmx_updating;
                        }
                        else if (light.IsStandby)
                        {
                            spanCrmx.Text = Localization.Current.lights_input_crmx_standby;
                        }
                        else if (!light.IsCrmxPaired)
                        {
                            spanCrmx.Text = Localization.Current.lights_input_crmx_not_paired;
                        }
                        else if (!light.IsCrmxConnected)
                        {
                            spanCrmx.Text = Localization.Current.lights_input_crmx_no_signal;
                        }
                        else if (!light.IsCrmxDmxAvailable)
                        {
                            spanCrmx.Text = Localization.Current.lights_input_crmx_no_dmx;
                        }
                        else
                        {
                            // Only the healthy case switches back to the caller's color, so every
                            // problem text above stays red.
                            spanCrmx.TextColor = textColor;
                            // For example, a CrmxSignalLevel of 80 yields the signal text followed
                            // by " 80%".
                            spanCrmx.Text = $"{Localization.Current.lights_input_crmx_signal} {light.CrmxSignalLevel}%";
                        }
                        formattedString.Spans.Add(spanCrmx);
                        break;
                    case DmxInputSelect.SELMEREL_WIRELESS_DMX:
                        span1.Text = Localization.Current.lights_input_selmerel_wireless_dmx;
                        break;
                    case DmxInputSelect.XLR:
                        span1.Text = Localization.Current.lights_input_xlr_dmx;
                        break;
                    case DmxInputSelect.STANDALONE:
                        span1.Text = Localization.Current.lights_input_standalone;
                        break;
                    case 2:
                    case 4:
                        span1.Text = Localization.Current.lights_input_app_control;
                        break;
                    case DmxInputSelect.DETECTING:
                        span1.Text = Localization.Current.lights_input_detecting_input_source;
                        break;
                }
            }
            return formattedString;
        }
    }
}
