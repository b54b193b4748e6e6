/*
 * Converts a bound light into its formatted status text. A Color passed as the converter parameter
 * tints the text and is dimmed for offline lights.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class FormattedConnectionStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ILight light = value as ILight;
            // Values that are not lights, including null, yield null.
            if (light == null)
                return null;


            if (parameter is Color)
            {
                Color outerColor = (Color)parameter;
                // Offline lights keep the parameter color's hue with luminosity set to 0.44.
                return LightStatusTextFormatter.Get(light, light.IsOnline() ? outerColor : outerColor.WithLuminosity(0.44f));
            }
            else
            {
                return LightStatusTextFormatter.Get(light);
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way only.
            throw new NotImplementedException();
        }
    }
}
