/*
 * Converts a bound light into a short info string. It picks the string first from the light's
 * current control source, then lets the active sort mode override it so the text matches the sort
 * key.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightToAdditionalInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ILight light = value as ILight;
            if (light == null)
                return null;

            string additional = string.Empty;

            // CurrentSource is decoded from the light's raw input-select value and chooses the
            // default text.
            int selectedControlMode = DmxInputSelect.FromInputSelectRaw(light.InputSelectRaw).CurrentSource;

            // Source 2 shows set names. Sources 0, 1, 5 and 255 show the DMX address zero-padded
            // to three digits, so address 7 gives "DMX: 007". Any other source leaves the string
            // empty.
            if (selectedControlMode == 2)
	            additional = DataService.Instance.GetSetNamesString(light);
            else if(selectedControlMode == 5 || selectedControlMode == 0 || selectedControlMode == 255 || selectedControlMode == 1)
	            additional = String.Format("DMX: {0:000}", light.DmxAddress);

            // Only these five sort modes replace the default. Any other mode keeps the
            // source-based text.
            switch (DataService.Instance.LightFilter.Sort)
            {
                case Selmerel.Core.LightSortMode.DMX_INCREASING:
                    additional = String.Format("DMX: {0:000}", light.DmxAddress);
                    break;
                case Selmerel.Core.LightSortMode.SIGNAL:
                    additional = light.FormatDbmString();
                    break;
                case Selmerel.Core.LightSortMode.SETS:
                    additional = DataService.Instance.GetSetNamesString(light);
                    break;
                case Selmerel.Core.LightSortMode.RUNTIME:
                    additional = Localization.Current.sidebar_minimum_runtime + ": " + Runtime.GetString(light.Runtime);
                    break;
                case Selmerel.Core.LightSortMode.FIRMWARE:
                    additional = "V" + FirmwareVersion.CreateFromVersionNumber(light.FirmwareVersionBuildNumber).VersionStringUser;
                    break;
            }

            return additional;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
