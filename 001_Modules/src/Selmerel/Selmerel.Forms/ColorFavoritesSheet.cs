/*
 * Shows the favorite colors from DataService in a ColorCollectionView that includes the favorites
 * icon. When there are no favorites, it shows a centered icon with a localized hint instead. The
 * content is built from scratch in the constructor and on every Update.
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
        /// Each call creates a new collection view, so its highlight starts empty and comes back
        /// only when a row's color Id matches the selected color.
        /// </summary>
        public void Update()
        {
            LoadColors();
        }
        private void LoadColors()
        {
            var colors = DataService.Instance.GetFavoriteColors();
            if (colors.Any())
            {
                _collectionView = new ColorCollectionView(_colorSelector, true);
                _collectionView.LoadColors(colors);
                Content = _collectionView;
                return;
            }
            // Reached only when there are no favorites. The old collection view is kept in the
            // field but is no longer shown.
            var stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            var image = new SelmerelImage
            {
                HeightRequest = SelmerelSizes.StandardHeight,
                WidthRequest = SelmerelSizes.StandardHeight,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = ResourceHelper.GetImageSource("ic_action_favorite_add3.png")
            };
            var addColorLabel = new SelmerelLabel
            {
                Text = Localization.Current.color_toaddacolor,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Colors.Transparent
            };

            stackLayout.Children.Add(image);
            stackLayout.Children.Add(addColorLabel);

            Content = stackLayout;
        }

        /// <summary>
        /// Intentionally empty for this sheet.
        /// </summary>
        public void UpdateCurrentColor() {}
    }
}
