/*
 * Shows the favorite colors from DataService in a ColorCollectionView with favorite icons. When
 * there are none, it shows a centered hint made of an add-favorite image and localized text
 * instead. Each load replaces Content, so Update rebuilds the whole sheet, including a brand-new
 * collection view, rather than reloading the existing one.
 */
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ColorFavoritesSheet : ContentView, IEditableSheet, IColorSelectorSheet
    {
        private readonly IColorSelector _colorSelector;
        private ColorCollectionView _collectionView;

        public ColorFavoritesSheet(IColorSelector colorSelector)
        {
            _colorSelector = colorSelector;

            LoadColors();
        }

        /// <summary>
        ///     Update the favorites, to be called when addding/removing a favorite
        /// </summary>
        public void Update()
        {
            LoadColors();
        }

        /// <summary>
        /// The constructor and Update both come here, so the sheet always reflects the current
        /// favorites.
        /// </summary>
        private void LoadColors()
        {
            var colors = DataService.Instance.GetFavoriteColors();

            if (colors.Any())
            {
                // true marks these cells as favorites, so each swatch carries the favorite icon.
                _collectionView = new ColorCollectionView(_colorSelector, true);
                _collectionView.LoadColors(colors);
                Content = _collectionView;
            }
            else
            {
                // The empty state keeps _collectionView pointing at any previously built view, but
                // that view is no longer displayed.
                var addColorText = new SelmerelLabel
                {
                    Text = Localization.Current.color_toaddacolor,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.FromUint(0xffe0e0e0)
                };

                var image = new Image
                {
                    Source = ResourceHelper.GetImageSource("ic_action_favorite_add3.png")
                };

                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { image, addColorText },
                    Orientation = StackOrientation.Horizontal
                };
            }
        }

        public void UpdateCurrentColor()
        {
        }
    }
}
