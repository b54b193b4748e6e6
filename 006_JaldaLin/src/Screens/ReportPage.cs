/*
 * Table page listing the report. A "Log Records" row opens the current log text. A Snapshots
 * section has one row per ReportItem, and each row opens a ReportSnapshotPage for its item. The
 * table is rebuilt from Reporting's list every time the page appears, so items added elsewhere
 * show up on return. The Share toolbar button hands off to Reporting.ShareReport.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ReportPage : BaseTablePage
    {
        public ReportPage()
        {
            Table.BackgroundColor = Color.Black;
            Table.HasUnevenRows = true;
            // This is the default row height. With uneven rows on, the log row's own Height of 60
            // takes over for it.
            Table.RowHeight = 120;

            ToolbarItems.Add(new ToolbarItem
            {
                Text = "Share",
                Command = new Command(() =>
                {
                    Reporting.ShareReport();
                }),
            });
        }

        private void ReloadData()
        {
            var section = new TableSection("Snapshots");

            var root = new TableRoot();

            var snapshotCells = GetShapshotCells();
            section.Add(snapshotCells);

            root.Add(new TableSection("")
            {
                new TextCell()
                {
                    TextColor = SelmerelColors.WhiteTextColor,
                    Text = "Log Records",
                    Height = 60,
                    Command = new Command(LogTappedHandler)
                }
            });

            root.Add(section);
            // The whole Root is replaced. The log section is added first, so it sits above the
            // snapshots.
            Root = root;
        }

        private IEnumerable<ImageCell> GetShapshotCells()
        {
            var items = Reporting.GetReportItems();
            var cells = new List<ImageCell>();
            foreach (var item in items)
            {
                // Each item travels as the CommandParameter, so one handler serves every row.
                var cell = new ImageCell
                {
                    TextColor = SelmerelColors.WhiteTextColor,
                    ImageSource = item.Source,
                    Text = item.Text,
                    Command = new Command<ReportItem>(SnapshotTappedHandler),
                    CommandParameter = item
                };

                cells.Add(cell);
            }

            return cells;
        }

        private void SnapshotTappedHandler(ReportItem item)
        {
            SelmerelNavigation.PushAsync(new ReportSnapshotPage(item));
        }

        private void LogTappedHandler()
        {
            // The log is read at tap time, so the page shows its content as of the tap.
            SelmerelNavigation.PushAsync(new DevelopmentTextPage("Log", Logger.GetContent(), null));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ReloadData();
        }
    }
}
