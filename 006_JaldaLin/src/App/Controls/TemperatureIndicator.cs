using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// How hot a light's LEDs are against the limit at which the light throttles its brightness.
    /// </summary>
    public static class TemperatureIndicator
    {
        private const int TEMPERATURE_LIMIT = 70;
        private const int WARNING_RANGE = 10;

        public static int GetTemperatureLimit(int prodId)
        {
            return TEMPERATURE_LIMIT;
        }

        public static bool IsHot(double temperature, int prodId)
        {
            return temperature >= GetTemperatureLimit(prodId) - WARNING_RANGE;
        }

        public static double TemperatureOverheat(double temperature, int prodId)
        {
            return temperature - (GetTemperatureLimit(prodId) - WARNING_RANGE);
        }

        public static double GetTemperatureHeightFactor(double temperature, int prodId)
        {
            return Math.Max(0, Math.Min(1, temperature / GetTemperatureLimit(prodId)));
        }

        public static Color GetTemperatureColor(double temperature, int prodId)
        {
            return temperature > GetTemperatureLimit(prodId) ? Color.Red : Color.Orange;
        }
    }
}
