/*
 * Base pages for the app. SelmerelBasePage sets the background, turns on the iOS safe area and
 * pads the page from its safe-area insets whenever the size changes. SelmerelPage hides the system
 * navigation bar and builds its own header of back button, logo and title in the top row of a
 * two-row grid. Subclasses place content in the bottom row through SetContent or SetScrollContent,
 * and can add header items, set Title, or override the back and hidden-feature hooks.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace JaldaLin
{
    public class SelmerelBasePage : ContentPage, ISizeAllocatedMixinClient, ISelmerelPage
    {
        readonly SizeAllocatedMixin _sizer;
        protected SelmerelBasePage()
        {
            // The mixin is given this page as its client, and OnSizeAllocated forwards each
            // allocation to it.
            _sizer = new SizeAllocatedMixin(this, 10);

            BackgroundColor = SelmerelColors.DefaultBackgroundColor;
            this.On<iOS>().SetUseSafeArea(true);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            _sizer.OnSizeAllocated();
        }

        void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
        {
            // In landscape the top padding comes from the top inset and the sides are zeroed. In
            // portrait the top padding is the larger of the left and top insets. A square size
            // matches neither branch and changes nothing.
            var insets = this.On<iOS>().SafeAreaInsets();
            if (Width > Height)
                Padding = new Thickness(0, insets.Top, 0, Padding.Bottom);
            if (Height > Width)
                Padding = new Thickness(Padding.Left, Math.Max(insets.Left, insets.Top), Padding.Right, Padding.Bottom);
        }

        /// <summary>
        /// Exposes the page's Height to the mixin through the client interface.
        /// </summary>
        double ISizeAllocatedMixinClient.Height => Height;
    }


    public class SelmerelPage : SelmerelBasePage
    {
        readonly SelmerelImageButton _navigationBack;
        readonly Label _navigationTitle;
        readonly StackLayout _navigationBar;
        readonly Grid _grid;
        View _content;
        protected SelmerelPage(bool scrollable) : this() { }
        protected SelmerelPage()
        {
            BackgroundColor = SelmerelColors.DefaultBackgroundColor;
            // The system bar is hidden because this page draws its own header row.
            NavigationPage.SetHasNavigationBar(this, false);

            _navigationBack = new SelmerelImageButton
            {
                Source = ResourceHelper.GetImageSource("navigation_previous_item.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = SelmerelSizes.Header,
                WidthRequest = SelmerelSizes.Header
            };
            _navigationBack.Clicked += OnNavigatingBack;

            var navigationLogo = new Image
            {
                Source = ResourceHelper.GetImageSource("toolbar_logo.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = SelmerelSizes.Header,
                WidthRequest = SelmerelSizes.Header
            };

            _navigationTitle = new SelmerelLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };


            _navigationBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = SelmerelColors.DefaultBackgroundColor,
                Spacing = 1,
                Children =
                {
                    _navigationBack,
                    navigationLogo,
                    _navigationTitle
                }
            };

            // Row 0 has the fixed header height and row 1 takes the remaining space for content.
            _grid = new Grid
            {
                RowSpacing = 0,
                BackgroundColor = Colors.Black,
                RowDefinitions =
                {
                    new RowDefinition { Height = SelmerelSizes.Header },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            _grid.Children_Add(_navigationBar, 0, 0);
            // The base property is used because Content is hidden below.
            base.Content = _grid;
        }

        /// <summary>
        /// Hides ContentPage.Content so subclasses cannot replace the grid; assigning it only
        /// breaks into the debugger, and content belongs in SetContent.
        /// </summary>
        public new View Content 
        {
            set 
            {
                System.Diagnostics.Debugger.Break();
            }
        }
        protected override void OnAppearing() 
        {
            // Every time the page appears, the importer checks for pending imports before the base
            // handling runs.
            SelmerelContainer.Current.Resolve<IImporter>().CheckForImport();
            base.OnAppearing();
        }

        protected void ActivateHiddenFeature()
        {
            // Five taps on the title, each within 500 ms of the previous one, call
            // OnHiddenFeature.
            var tap = new MultiTapGestureRecognizer(OnHiddenFeature, 5);
            _navigationTitle.GestureRecognizers.Add(tap);
        }

        protected virtual void OnHiddenFeature()
        {
        }

        protected void AddNavigationBarItem(View item)
        {
            _navigationBar.Children.Add(item);
        }

        /// <summary>
        /// Any earlier content is removed first, so row 1 holds at most one view.
        /// </summary>
        protected void SetContent(View content)
        {
            if (_content != null)
                _grid.Children.Remove(_content);
            _content = content;
            _grid.Children_Add(content, 0, 1);
        }

        protected void SetScrollContent(View content)
        {
            var scrollView = new CustomScrollView
            {
                Content = content
            };
            SetContent(scrollView);
        }


        protected string Title
        {
            set
            {
                _navigationTitle.Text = value;
            }
        }

        /// <summary>
        /// By default this pops one page; overriding it changes what the header's back button does.
        /// </summary>
        protected virtual void OnNavigatingBack()
        {
            SelmerelNavigation.Current.PopAsync();
        }
    }
}
