/*
 * Builds the strip shown during blackout mode: a row of text buttons whose commands call the
 * static Blackout methods to leave the mode, return to the blackout app or open the configuration
 * page. The grid has four columns; all are auto-sized except the second, which stretches and
 * pushes the later columns to the right.
 */
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
	public class BlackoutBanner : Grid
	{
        private TextButton _configure;

        public BlackoutBanner()
		{
            HeightRequest = SelmerelSizes.StandardHeight;

            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            BackgroundColor = SelmerelColors.GrayColor;

            var exit = new TextButton
            {
                Text = "Go to JaldaLin",
                Margin = SelmerelSizes.Spacing,
                FontSize = SelmerelSizes.Micro,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                Command = new Command(ExitToSelmerelHandler)
            };

            _configure = new TextButton
            {
                Text = "CONFIGURE",
                Margin = SelmerelSizes.Spacing,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = SelmerelSizes.Micro,
                IsVisible = false,
                Command = new Command(ConfigureHandler)
            };

            var back = new TextButton
            {
                Text = "Back to Blackout",
                Margin = SelmerelSizes.Spacing,
                FontSize = SelmerelSizes.Micro,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
                Command = new Command(BackHandler)
            };
            var test = new TextButton
            {
                Text = "Test",
                Margin = SelmerelSizes.Spacing,
                FontSize = SelmerelSizes.Micro,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
                Command = new Command(TestHandler)
            };
            // The back button sits in the first column and the exit button in the third, on either
            // side of the stretching column.
            Children.Add(back, 0, 0);
            Children.Add(exit, 2, 0);
        }

        private void ConfigureHandler()
        {
            // Opens the page for the selected lights that pass the current list filter.
            Blackout.ConfigureSelectedLights();
        }

        private void ExitToSelmerelHandler()
        {
            // Leaves blackout mode: clears the parsed configurations and the selection, reloads
            // the data and pops to the root page.
            Blackout.ExitToSelmerel();
        }

        private void BackHandler()
        {
            Blackout.ExitToBlackout();
        }

        private void TestHandler()
        {
            // Unlike ConfigureHandler, this needs no selection: the page receives null for its
            // lights.
            var page = new BlackoutLightPage(null, false);
            SelmerelNavigation.Current.PushAsync(page);
        }
    }
}
