/*
 * A flat, non-selectable list with fixed row height that shows one LightChangeNameItemView per
 * rename item.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightChangeNameListView : ListView
    {
        public LightChangeNameListView()
        {
            HasUnevenRows = false;
            RowHeight = (int) SelmerelSizes.StandardHeight;
            BackgroundColor = Colors.Transparent;
            SeparatorColor = Colors.Transparent;
            SeparatorVisibility = SeparatorVisibility.None;
            SelectionMode = ListViewSelectionMode.None;
            Margin = new Thickness(5, 0, 5, 5);

            ItemTemplate = new DataTemplate(() =>
            {
                var cell = new ViewCell
                {
                    View = new LightChangeNameItemView()
                };
                // Each cell is disabled, so rows don't respond to taps; the list is only a
                // preview.
                cell.IsEnabled = false;
                return cell;
            });
        }
    }
}
