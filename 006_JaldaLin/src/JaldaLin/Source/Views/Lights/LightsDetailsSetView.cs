/*
 * Shows one row for a target set of a light: an icon, the name, a button that makes the set the
 * light's primary one, and a button that removes the light from it. Both buttons call SetHelper
 * with the light and the target's set address while CoreService's HighPriority flag is raised.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightDetailsSetView : Grid
    {
        public LightDetailsSetView(ITarget target, ILight light)
        {
            Target = target;
            Light = light;
            HeightRequest = SelmerelSizes.StandardHeight;
            Padding = 10;
            ColumnSpacing = 5;
            BackgroundColor = SelmerelColors.DarkGrayColor;

            // The icon and both buttons get header-width columns, and the name takes the rest.
            ColumnDefinitions.Add(new ColumnDefinition { Width = SelmerelSizes.Header });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = SelmerelSizes.Header });
            ColumnDefinitions.Add(new ColumnDefinition { Width = SelmerelSizes.Header });

            _icon = new SkiaTargetIcon { VerticalOptions = LayoutOptions.Center };
            _icon.SetTarget(Target);

            _name = new SelmerelLabel { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, TextColor = SelmerelColors.TextColor};

            _primaryButton = new SelmerelImageButton { Source = ResourceHelper.GetImageSource("ic_action_brightness_high.png") };
            _primaryButton.Clicked += PrimaryButtonClickedHandler;

            _removeButton = new SelmerelImageButton { Source = ResourceHelper.GetImageSource("ic_action_discard.png") };
            _removeButton.Clicked += RemoveButtonClickedHandler;

            Children.Add(_icon, 0, 0);
            Children.Add(_name, 1, 0);
            Children.Add(_primaryButton, 2, 0);
            Children.Add(_removeButton, 3, 0);
            Update();
        }

        public ITarget Target { get; }
        public ILight Light { get; private set; }

        /// <summary>
        /// Target stays fixed for the view's life. Only the light can be replaced, after which the
        /// name and primary state are refreshed.
        /// </summary>
        public void Update(ILight light)
        {
            Light = light;
            Update();
        }

        private void Update()
        {
            // Target must also be an ITileItem, or the cast throws. A null name shows as empty.
            _name.Text = ((ITileItem)Target).Name ?? "";
            // The button is selected when this set's address equals the light's address at index
            // SetPrimary in SetAddr.
            _primaryButton.IsSelected = Target.SetAddress == Light.SetAddr[Light.SetPrimary];
        }

        private async void PrimaryButtonClickedHandler()
        {
            // HighPriority is raised only for the duration of the awaited call.
            CoreService.Current.HighPriority = true;
            await SetHelper.SetPrimarySet(Light, Target.SetAddress);
            CoreService.Current.HighPriority = false;
        }

        private async void RemoveButtonClickedHandler()
        {
            CoreService.Current.HighPriority = true;
            await SetHelper.RemoveLightsFromSet(Light, Target.SetAddress);
            CoreService.Current.HighPriority = false;
        }

        private readonly SkiaTargetIcon _icon;
        private readonly Label _name;
        private readonly SelmerelImageButton _primaryButton;
        private readonly SelmerelImageButton _removeButton;
    }
}
