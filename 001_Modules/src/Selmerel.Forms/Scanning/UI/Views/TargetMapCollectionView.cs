/*
 * Lists the maps from MapService.Instance.Maps as vertical rows, each showing a map's name and its
 * item count. Tapping a row hands that row's map to MapService.Instance.SelectMap. The collection
 * view creates one row template per item through a DataTemplate, and each row reads its text from
 * its bound TargetMap through bindings. Built-in selection is turned off, so taps reach the
 * service only through each row's gesture recognizer. A footer under the list points to the +
 * button for creating a map.
 */
using System;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace JaldaLin
{
    public class TargetMapCollectionItemTemplate : Grid
    {
        public TargetMapCollectionItemTemplate()
        {
            this.BackgroundColor = SelmerelColors.GrayColor;
            this.HeightRequest = 60;
            this.ColumnSpacing = 0;
            this.Padding = new Thickness(10, 5);

            // The star column takes whatever width is left for the name, and the auto column fits
            // the count, so a long name is truncated instead of pushing the count out of view.
            ColumnDefinitionCollection ColumnDefinitions = new ColumnDefinitionCollection();
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            this.ColumnDefinitions = ColumnDefinitions;

            var nameLabel = new SelmerelLabel
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
            }.Bind(Label.TextProperty, nameof(TargetMap.Name));

            var elementsCountLabel = new SelmerelLabel
            {
                Padding = new Thickness(0, 5),
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
            }.Bind(Label.TextProperty, $"{nameof(TargetMap.Items)}.Count");

            this.Children.Add(nameLabel, 0, 0);
            this.Children.Add(elementsCountLabel, 1, 0);

            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.Tapped += this.TappedHandler;
            this.GestureRecognizers.Add(tapRecognizer);
        }

        void TappedHandler(object sender, EventArgs e)
        {
            // The type check skips the call when the row has no TargetMap as its binding context.
            if (this.BindingContext is TargetMap map)
            {
                MapService.Instance.SelectMap(map);
            }
        }
    }

    public class TargetMapCollectionView : CollectionView
    {
        public TargetMapCollectionView()
        {
            // An ItemSpacing of 1 leaves a one-unit gap between consecutive rows.
            this.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 1 };
            var footer = new ContentView();
            footer.Padding = new Thickness(0, 40);
            footer.Content = new SelmerelLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Use + button to create a new map"
            };
            this.Footer = footer;
            // With selection off, the tap recognizer in each row is the only way a map gets
            // selected from this list.
            this.SelectionMode = SelectionMode.None;
            this.ItemTemplate = new DataTemplate(() => new TargetMapCollectionItemTemplate());
            this.ItemsSource = MapService.Instance.Maps;
        }
    }
}
