/*
 * Builds one brightness row as a single-row, four-column grid holding a lock button, a text label,
 * a flash button and a slider. The lock and flash columns take the standard height when their
 * buttons are visible, per the lock_buttons and flash_buttons preferences, and zero width
 * otherwise. The label and slider split the remaining width 2 to 5. The lock icon follows the
 * button's selected state through a PropertyChanged handler.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BrightnessTabControl : Grid
    {
        public readonly SelmerelImageButton LockButton;
        public readonly BrightnessFlashButton FlashButton;
        public readonly Label Label;
        public readonly CustomSlider Slider;

        public BrightnessTabControl()
        {
            LockButton = new SelmerelImageButton("ic_action_unsecure.png", false)
            {
                IsVisible = SelmerelPref.lock_buttons,
                UnselectedColor = Colors.Transparent,
                HeightRequest = SelmerelSizes.StandardHeight
            };
            LockButton.PropertyChanged += LockButtonOnPropertyChanged;

            FlashButton = new BrightnessFlashButton()
            {
                IsVisible = SelmerelPref.flash_buttons
            };
            Label = new SelmerelLabel();
            Slider = new CustomSlider();

            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto }
            };
            // Widths are read from IsVisible only here, so later changes to a button's visibility
            // do not resize its column.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = LockButton.IsVisible ? SelmerelSizes.StandardHeight : 0 },
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                new ColumnDefinition { Width = FlashButton.IsVisible ? SelmerelSizes.StandardHeight : 0 },
                new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
            };

            Children.Add(LockButton, 0, 0);
            Children.Add(Label, 1, 0);
            Children.Add(FlashButton, 2, 0);
            Children.Add(Slider, 3, 0);
        }

        private void LockButtonOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected changes swap the icon, between the secure image when selected and
            // the unsecure image otherwise.
            if (e.PropertyName == SelmerelImageButton.IsSelectedProperty.PropertyName)
            {
                LockButton.ImageName = LockButton.IsSelected ? "ic_action_secure.png" : "ic_action_unsecure.png";
            }
        }
    }
}
