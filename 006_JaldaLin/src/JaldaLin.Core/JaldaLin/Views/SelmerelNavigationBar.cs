/*
 * Horizontal header bar with a back button, a logo and a title that takes the remaining width.
 * Pressing back raises the Back event when something has subscribed, and otherwise pops the
 * current page through SelmerelNavigation. A page replaces the default back behaviour just by
 * handling Back.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelNavigationBar : StackLayout
    {
        private readonly SelmerelImageButton _back;
        private readonly Image _logo;
        private readonly Label _title;

        /// <summary>
        /// Forwards to the label, so the title can be set before or after the bar is shown.
        /// </summary>
        public string Title
        {
            get { return _title.Text; }
            set { _title.Text = value; }
        }

        public event Action Back;

        public SelmerelNavigationBar()
        {
            Orientation = StackOrientation.Horizontal;
            BackgroundColor = SelmerelColors.DefaultBackgroundColor;
            Spacing = 1;

            // The back button and the logo are both square at the header size.
            _back = new SelmerelImageButton
            {
                Source = ResourceHelper.GetImageSource("navigation_previous_item.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = SelmerelSizes.Header,
                WidthRequest = SelmerelSizes.Header
            };

            _back.Clicked += BackClickedHandler;

            _logo = new Image
            {
                Source = ResourceHelper.GetImageSource("toolbar_logo.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = SelmerelSizes.Header,
                WidthRequest = SelmerelSizes.Header
            };

            _title = new SelmerelLabel
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            Children.Add(_back);
            Children.Add(_logo);
            Children.Add(_title);
        }

        /// <summary>
        /// Only one of the two actions runs: when subscribers exist they take over completely and
        /// no pop happens.
        /// </summary>
        private void BackClickedHandler()
        {
            if (Back != null)
            {
                Back();
            }
            else
            {
                SelmerelNavigation.PopAsync();
            }
        }
    }
}
