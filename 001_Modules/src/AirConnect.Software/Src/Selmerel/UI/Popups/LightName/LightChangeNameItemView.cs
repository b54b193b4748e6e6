/*
 * Draws one preview row as old name, arrow, new name. Both texts and the row's IsEnabled are bound
 * to a LightChangeNameItem. Text color isn't bound, so it is set in code whenever the binding
 * context changes.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightChangeNameItemView : Grid
    {
        readonly NameLabel _oldName;
        readonly NameLabel _name;

        class NameLabel : SelmerelLabel
        {
            public NameLabel()
            {
                VerticalOptions = LayoutOptions.Center;
                HorizontalTextAlignment = TextAlignment.Center;
            }
        }

        public LightChangeNameItemView()
        {
            // The two name columns split the leftover width equally, and the middle column has a
            // fixed width for the arrow.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition {Width = SelmerelSizes.StandardHeight},
                new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
            };

            _oldName = new NameLabel();

            _name = new NameLabel();

            _oldName.SetBinding(Label.TextProperty, "OldName");
            _name.SetBinding(Label.TextProperty, "Name");
            this.SetBinding(IsEnabledProperty, "IsEnabled");

            var arrow = new Image { Source = ResourceHelper.GetImageSource("ic_fa_angle_double_right.png") };

            Children.Add(_oldName, 0, 0);
            Children.Add(arrow, 1, 0);
            Children.Add(_name, 2, 0);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Rows bound to anything other than a LightChangeNameItem keep their current color.
            if (!(BindingContext is LightChangeNameItem item))
            {
                return;
            }

            // Disabled items, such as lights whose firmware is too old, are drawn in gray.
            var color = item.IsEnabled ? SelmerelColors.TextColor : SelmerelColors.GrayColor;
            _oldName.TextColor = _name.TextColor = color;
        }
    }
}
