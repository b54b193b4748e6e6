/*
 * Shows rename rows for display only: each row is a LightChangeNameItemView at the fixed
 * StandardHeight, with no separators, no selection, and each cell disabled.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightChangeNameListView : ListView
    {
        public LightChangeNameListView()
        {
            HasUnevenRows = false;
            RowHeight = (int)App.Sizes.StandardHeight;
            BackgroundColor = Color.Transparent;
            SeparatorColor = Color.Transparent;
            SeparatorVisibility = SeparatorVisibility.None;
            SelectionMode = ListViewSelectionMode.None;
            Margin = new Thickness(5, 0, 5, 5);
            ItemTemplate = new DataTemplate(() =>
                {
                    ViewCell c = new ViewCell
                    {
                        View = new LightChangeNameItemView(),
                        IsEnabled = false
                    };
                    return c;
                });
        }
    }
}
