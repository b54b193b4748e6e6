/*
 * Shared UI pieces for light pages: a header grid with equal-width columns and fixed-height rows,
 * and an alert about a light's LED temperature.
 */
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightHeader : Grid
    {
        public LightHeader(int rows, int columns)
        {
            BackgroundColor         = SelmerelColors.DarkGrayColor;
            VerticalOptions         = LayoutOptions.Start;
            HorizontalOptions       = LayoutOptions.Fill;
            ColumnSpacing           = SelmerelSizes.Spacing;
            RowSpacing              = 0;

            for (var i = 0; i < columns; i++)
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            for (var i = 0; i < rows; i++)
                RowDefinitions.Add(new RowDefinition { Height = SelmerelSizes.StandardHeight });
        }
    }
    public static class LightsUI
    {
        public static void ShowLightTemperatureAlert(ILight light)
        {
            int maxTemp = TemperatureIndicator.GetTemperatureLimit(light.ProdId);
            // Integer arithmetic truncates: 72 °C gives 648 / 5 = 129, plus 32 = 161 °F.
            int maxTempF = (maxTemp * 9 / 5) + 32;
            string message = string.Empty;

            // Above the limit the light is described as already throttling; at or below it, the
            // text warns that it is approaching the limit. Both messages end with the same closing
            // line.
            if (light.LedTemperature > maxTemp)
                message = $"Your light is throttling to prevent overheating.\nCool it down below {maxTemp}°C / {maxTempF}°F to restore its full brightness.";
            else message = $"Your light is approaching the temperature limit of {maxTemp}°C / {maxTempF}°F. \nIf reached, it will throttle down to prevent overheating.";

            message += $"\nYou may safely continue using your light!";
            SelmerelNavigation.Current.DisplayAlert(message);
        }
    }
}
