/*
 * Detail page for one report item. It shows the image beside an editable text box bound two-way to
 * the item's Text, so edits change the ReportItem in memory.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class ReportSnapshotPage : SelmerelPage
    {
        public ReportSnapshotPage(ReportItem reportItem) : base(false)
        {
            var image = new Image
            {
                Source = reportItem.Source,
                VerticalOptions=LayoutOptions.Start,
                Aspect = Aspect.AspectFit
            };

            var text = new Editor
            {
                Text = reportItem.Text,
                BindingContext = reportItem,
                BackgroundColor = Color.White.MultiplyAlpha(0.2),
                TextColor = SelmerelColors.WhiteTextColor,
                FontSize = SelmerelSizes.Micro
            };
            // Edits reach reports.json only when Reporting next calls SaveReports, which happens
            // on a new snapshot, a share or a clear.
            text.SetBinding(Editor.TextProperty, "Text", BindingMode.TwoWay);

            var grid = new Grid();
            grid.Children.Add(image, 0, 0);
            grid.Children.Add(text, 1, 0);
            // The text spans columns 1 and 2, which gives the grid three columns with the image
            // alone in the first.
            Grid.SetColumnSpan(text, 2);
            Content = grid;
        }
    }
}
