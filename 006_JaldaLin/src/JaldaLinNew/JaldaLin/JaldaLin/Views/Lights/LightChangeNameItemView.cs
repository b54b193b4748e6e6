/*
 * Shows one rename item as a row: the old name, an arrow image and the new name in a three-column
 * grid, with both name columns sharing the spare width equally. Text and IsEnabled come from
 * bindings to a LightChangeNameItem, while text color is set by hand whenever the binding context
 * changes.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightChangeNameItemView : Grid
    {
        public LightChangeNameItemView()
        {
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition {Width = App.Sizes.StandardHeight},
                new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
            };

            _oldName = new NameLabel();
            _oldName.SetBinding(Label.TextProperty, nameof(LightChangeNameItem.OldName));
            _name = new NameLabel();
            _name.SetBinding(Label.TextProperty, nameof(LightChangeNameItem.Name));
            this.SetBinding(IsEnabledProperty, nameof(LightChangeNameItem.IsEnabled));

            Image image = new Image {Source = ResourceHelper.GetImageSource("ic_fa_angle_double_right.png")};

            Children.Add(_oldName, 0, 0);
            Children.Add(image, 1, 0);
            Children.Add(_name, 2, 0);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null context or a context of another type leaves the current colors unchanged. The
            // item's properties are get-only, so coloring once per context is enough.
            if (!(BindingContext is LightChangeNameItem item)) {
                return;
            }

            Color color = item.IsEnabled ? App.Colors.TextColor : App.Colors.GrayColor;
            _oldName.TextColor = color;
            _name.TextColor = color;
        }

        private readonly NameLabel _oldName;
        private readonly NameLabel _name;

        private class NameLabel : SelmerelLabel
        {
            public NameLabel()
            {
                VerticalOptions = LayoutOptions.Center;
                HorizontalTextAlignment = TextAlignment.Center;
            }
        }
    }
}
