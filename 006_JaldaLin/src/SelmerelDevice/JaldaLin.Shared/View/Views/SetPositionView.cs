/*
 * Navigator row for set positions: a previous button, a centred label and, in the right column, a
 * next and an add button sharing one cell. It holds no logic; the owning page sets the label text,
 * enables Prev and toggles which of Next and Add is visible.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class SetPositionView : Grid
    {
        /// <summary>
        /// Shows "--" until the page sets a position.
        /// </summary>
        public readonly Label Text;
        public readonly SelmerelImageButton Prev;
        public readonly SelmerelImageButton Next;
        public readonly SelmerelImageButton Add;

        public SetPositionView()
        {
            RowSpacing = 8;
            ColumnSpacing = 0;

            // Columns in the ratio 1:3:1 give the label three fifths of the width; the single row
            // is fixed at 60.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });

            Prev = new SelmerelImageButton
            {
                Source = ResourceHelper.GetImageSource("navigation_previous_item.png"),
                InactiveColor = App.Colors.GrayColor,
                Margin = new Thickness(0, 0, App.Sizes.Spacing, 0)
            };
            Next = new SelmerelImageButton
            {
                Source = ResourceHelper.GetImageSource("navigation_next_item.png"),
                InactiveColor = App.Colors.GrayColor,
                Margin = new Thickness(App.Sizes.Spacing, 0, 0, 0)
            };
            // Starts hidden, so only Next shows in the shared cell until the page reaches the last
            // position.
            Add = new SelmerelImageButton
            {
                Source = ResourceHelper.GetImageSource("ic_action_new.png"),
                IsVisible = false,
                InactiveColor = App.Colors.GrayColor,
                Margin = new Thickness(App.Sizes.Spacing, 0, 0, 0)
            };
            Text = new SelmerelLabel
            {
                TextColor = Color.White,
                FontSize = App.Sizes.Micro,
                BackgroundColor = App.Colors.GrayColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
            };

            Children.Add(Prev);
            Children.Add(Text, 1, 0);
            Children.Add(Add, 2, 0);
            // Add and Next both sit in column 2, row 0; Next is added later, so it is drawn over
            // Add when both are visible.
            Children.Add(Next, 2, 0);

            Text.Text = "--";
        }
    }
}
