/*
 * Builds one row of a brightness tab: a lock button, a title label with a detail line, a flash
 * button and a slider, in four columns. The button visibility comes from preferences when the row
 * is built. A hidden button's column gets zero width, so the label and slider share the space in a
 * 2:5 ratio.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class BrightnessTabControl : Grid
    {
        /// <summary>
        /// Caps the label's characters: 15 on phones and 20 otherwise.
        /// </summary>
        private readonly int MAX_TITLE_LENGTH;

        public readonly SelmerelImageButton LockButton;
        public readonly BrightnessFlashButton FlashButton;
        public readonly DoubleLabel Label;
        public readonly CustomSlider Slider;

        public BrightnessTabControl(string text)
        {
            MAX_TITLE_LENGTH = Device.Idiom == TargetIdiom.Phone ? 15 : 20;

            LockButton = new SelmerelImageButton("ic_action_secure.png")
            {
                IsVisible = SelmerelPref.LockButtons
            };
            FlashButton = new BrightnessFlashButton
            {
                IsVisible = SelmerelPref.FlashButtons
            };
            // Detail shows "---" until the owning element writes the percentage into it.
            Label = new DoubleLabel
            {
                HeightRequest = App.Sizes.StandardHeight,
                MaxCharacters = MAX_TITLE_LENGTH,
                InverseLabelsSize = true,
                FitFontSize = true,
                Text = text,
                TextColor = App.Colors.WhiteTextColor,
                Detail = "---"
            };

            Slider = new CustomSlider();

            // The widths are fixed here from the visibility at construction; changing IsVisible
            // later does not resize the columns.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = LockButton.IsVisible ? App.Sizes.StandardHeight : 0 },
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                new ColumnDefinition { Width = FlashButton.IsVisible ? App.Sizes.StandardHeight : 0 },
                new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
            };

            Children.Add(LockButton, 0, 0);
            Children.Add(Label, 1, 0);
            Children.Add(FlashButton, 2, 0);
            Children.Add(Slider, 3, 0);
        }
    }
}
