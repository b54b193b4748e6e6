using Xamarin.Forms;

namespace JaldaLin
{
    // The status line of a light (powered off, AC failed, input source and CRMX state) as formatted text.
    public static class LightStatusTextFormatter
    {
        public static FormattedString Get(ILight light)
        {
            return LightHelper.GetFormattedConnectionStatus(light);
        }

        public static FormattedString Get(ILight light, Color textColor)
        {
            return LightHelper.GetFormattedConnectionStatus(light, textColor);
        }
    }
}
