/*
 * A fixed-height grey bar with four columns whose buttons call into the Blackout class. The back
 * button is placed in column 0 and the exit button in column 2; the star-width column 1 between
 * them takes the remaining space.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public class BlackoutBanner : Grid
	{
		TextButton _configure;

		public BlackoutBanner()
		{
			HeightRequest = App.Sizes.StandardHeight;

			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			BackgroundColor = App.Colors.GrayColor;

			var exit = new TextButton
			{
				Text = "Go to JaldaLin",
				Margin = App.Sizes.Spacing,
				FontSize = App.Sizes.Micro,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Start,
				Command = new Command(ExitToSelmerelHandler)
			};

			_configure = new TextButton
			{
				Text = "CONFIGURE",
				Margin = App.Sizes.Spacing,
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = App.Sizes.Micro,
				IsVisible = false,
				Command = new Command(ConfigureHandler)
			};

			var back = new TextButton
			{
				Text = "Back to Blackout",
				Margin = App.Sizes.Spacing,
				FontSize = App.Sizes.Micro,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.End,
				Command = new Command(BackHandler)
			};

			var test = new TextButton
			{
				Text = "Test",
				Margin = App.Sizes.Spacing,
				FontSize = App.Sizes.Micro,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.End,
				Command = new Command(TestHandler)
			};

			Children.Add(back, 0, 0);
			Children.Add(exit, 2, 0);
		}

		void ConfigureHandler()
		{
			Blackout.ConfigureSelectedLights();
		}

		void ExitToSelmerelHandler()
		{
			// Clears the configurations and the configured lights, deselects the lights and
			// returns to the root page.
			Blackout.ExitToSelmerel();
		}

		void BackHandler()
		{
			// Clears the same state as the exit button, then opens the external URL.
			Blackout.ExitToBlackout();
		}

		void TestHandler()
		{
			SelmerelNavigation.PushAsync(new BlackoutLightPage(null));
		}
	}
}
