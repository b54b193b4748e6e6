/*
 * Shows each firmware broadcast task in the scheduler's queue as a FirmwareBroadcastTaskView row
 * six standard heights tall. The list is black, has no separators or selection, and recycles cells
 * while scrolling.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class FirmwareBroadcastTaskListView : ListView
    {
        public FirmwareBroadcastTaskListView() : base(ListViewCachingStrategy.RecycleElement)
        {
            RowHeight = (int)(6 * SelmerelSizes.StandardHeight);
            BackgroundColor = Colors.Black;
            SeparatorVisibility = SeparatorVisibility.None;
            SeparatorColor = Colors.Transparent;
            SelectionMode = ListViewSelectionMode.None;

            Effects.Add(new TransparentBackgroundEffect());
            Effects.Add(new AllowsSelectionEffect());

            ItemTemplate = new DataTemplate(() => new ViewCell { View = new FirmwareBroadcastTaskView() });
            // Bound directly to the scheduler's queue, so the rows follow later changes only if
            // that collection raises change notifications.
            ItemsSource = FirmwareBroadcastScheduler.Current.Queue;
        }
    }
}
