/*
 * Lays out one sidebar entry as a two-by-two grid whose bindings resolve against a
 * MapSideBarItemViewModel. The top row has the target icon and the program icon side by side, and
 * the bottom row has the title across both columns. A half-transparent black box covers the whole
 * entry while IsUsed is true.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;

namespace JaldaLin
{
    public class MapSideBarItemView : Grid
    {
        #region Constructors
        public MapSideBarItemView()
        {
            InputTransparent = false;

            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;
            Margin = new Thickness(0, SelmerelSizes.Spacing);

            // Both columns and the first row use this size, so the top row is two squares and the
            // entry is twice the icon height wide.
            var iconHeight = SelmerelSizes.StandardHeight;

            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition
                {
                    Height = iconHeight
                },

                new RowDefinition
                {
                    Height = GridLength.Auto
                },
            };

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition
                {
                    Width = iconHeight
                },

                new ColumnDefinition
                {
                    Width = iconHeight
                },
            };

            ColumnSpacing = 0;
            RowSpacing = 0;

            var icon = new SkiaTargetIconBindable()
            {
                InputTransparent = true,
                IsFillFrame = true,
            }.Bind(SkiaTargetIconBindable.TargetProperty, nameof(MapSideBarItemViewModel.Target))
            .Bind(SkiaTargetIconBindable.IsSelectedProperty, nameof(MapSideBarItemViewModel.IsSelected));

            var label = new SelmerelLabel()
            {
                Padding = new Thickness(SelmerelSizes.Spacing, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 2,
            }.Bind(Label.TextProperty, nameof(MapSideBarItemViewModel.Title));

            // The program icon binds to Program, which stays empty until the view model's Refresh
            // looks it up.
            var iconView = new ProgramIconView().Bind(ProgramIconView.ProgramProperty, nameof(MapSideBarItemViewModel.Program));

            // The dimming box is only visible when the bound IsUsed is true, so targets already
            // placed on the selected map look grayed out.
            var dim = new BoxView()
            {
                BackgroundColor = Colors.Black.WithAlpha(0.5),
            }.Bind(IsVisibleProperty, nameof(MapSideBarItemViewModel.IsUsed));

            this.Children_Add(icon, 0, 0);
            this.Children_Add(iconView, 1, 0);
            this.Children_Add(label, 0, 1);
            Grid.SetColumnSpan(label, 2);

            // The box is added last, which puts it above the icons and label. Spanning both rows
            // and both columns lets it cover the whole entry.
            this.Children_Add(dim, 0, 0);
            Grid.SetColumnSpan(dim, 2);
            Grid.SetRowSpan(dim, 2);

            BackgroundColor = SelmerelColors.DefaultBackgroundColor;
        }
        #endregion
    }
}
