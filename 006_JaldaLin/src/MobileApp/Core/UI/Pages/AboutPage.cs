/*
 * Builds the About screen: app name, version, a button that opens the release notes, a divider and
 * the about HTML in a web view. The version label has a MultiTapGestureRecognizer, built from
 * App.Current.Features.ConfigureDevFeatures and the count 7, attached to it. The release notes
 * load only when the button is clicked, on a page pushed on top of this one.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public class AboutPage : SelmerelPage
	{
	    private readonly SelmerelWebView _web;
	    private readonly TextButton _releaseNotesButton;

	    public AboutPage()
			:base(false)
		{
			Title = Localization.Current.sidebar_about;

		    _releaseNotesButton = new TextButton
		    {
		        Text = Localization.Current.about_show_release_notes
		    };
		    _releaseNotesButton.Clicked += ReleaseNotesButtonClickedHandler;

		    string html = AppInformation.GetAboutHtml();
		    _web = new SelmerelWebView
		    {
		        Html = html
		    };

			SelmerelLabel nameLabel = new SelmerelLabel
			{
				TextColor = Color.White,
				Text = Localization.Current.general_jaldalin,
				VerticalTextAlignment = TextAlignment.Center
			};

			SelmerelLabel versionLabel = new SelmerelLabel
			{
				TextColor = Color.White,
				Text = AppVersion.GetAppVersionString(false),
				VerticalTextAlignment = TextAlignment.Center,
			};

			// The recognizer gets the developer-features method and the count 7; it belongs to the
			// version label alone.
			var multitap = new MultiTapGestureRecognizer(App.Current.Features.ConfigureDevFeatures, 7);
			versionLabel.GestureRecognizers.Add(multitap);

			// The negative horizontal margin equal to the grid padding makes the divider run to
			// the page edges.
			var devider = new BoxView
			{
				BackgroundColor = App.Colors.DarkGrayColor,
				Margin = new Thickness(-App.Sizes.Spacing, 0)
			};

			// Row 3 stays empty as a gap above the 2-unit divider row. The button row and the web
			// view row are both star rows, so they split the remaining height equally.
			Content = new Grid
			{
				Padding = App.Sizes.Spacing,
				RowSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition{ Height = new GridLength(App.Sizes.Header) },
					new RowDefinition{ Height = new GridLength(App.Sizes.StandardHeight) },
					new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition{ Height = new GridLength(App.Sizes.Spacing) },
					new RowDefinition{ Height = new GridLength(2, GridUnitType.Absolute) },
					new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) }
				},
				Children =
				{
					{nameLabel, 0, 0},
					{versionLabel, 0, 1},
			        {_releaseNotesButton, 0, 2},
					{devider, 0, 4},
			        {_web, 0, 5}
				}
			};
		}

	    /// <summary>
	    /// Each click builds and pushes a new page; the push is not awaited.
	    /// </summary>
	    private void ReleaseNotesButtonClickedHandler(object sender, System.EventArgs e)
	    {
	        SelmerelNavigation.PushAsync(new ReleaseNotesPage(AppInformation.GetReleaseNotesHtml()));
	    }
	}
}
