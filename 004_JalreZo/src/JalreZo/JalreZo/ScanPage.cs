/*
 * Main screen that lists the shared order and collects barcodes from the camera into it. The
 * constructor loads Data.Current, but the layout, table and toolbar exist only after Init, so
 * ReloadData and StartScan depend on Init having run. StartScan adds a ScanView whose Scanned
 * event feeds ScanScannedHandler, which adds the barcode, beeps and rebuilds the table. StopScan
 * removes and disposes the view, called both from its close button and when the page disappears.
 * Every handler that changes the order calls ReloadData afterwards, because the table is rebuilt
 * from Data.Current rather than bound to it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JaldaLin;
using JalreZo.UX;
using ActionSheetBuilder = JalreZo.UX.ActionSheetBuilder;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JalreZo
{
    public class ScanPage : BasePage, IMainPageScanTool
    {
        private Grid _layout;
        private TableView _table;
        private ScanView _scan;

        public ScanPage()
        {
            JalreZoLib.JalreZoSizes.Init();

            Data.Init();
            Title = "JalreZo (" + AppVersion.Version + ")";
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving the page tears down the scanner so its focus timer stops.
            StopScan();
        }

        private View CreateContent()
        {
            _layout = new Grid();
            // Row 0 fills the free space with the table. Row 1 sizes to its content and stays
            // empty until StartScan puts the scanner there.
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star});
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            _table = new TableView();
            _layout.Children_Add(_table, 0, 0);

            //clear all
            var startButton = new ImageScanButton(Color.Red)
            {
                Source = ResourceHelper.GetImageSource("ic_action_discard.png"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End
            };
            startButton.Clicked += (c, e) => { ClearAllHandler(); };
            // Spanning both rows with bottom alignment places the button at the page's bottom
            // edge, overlapping the table.
            Grid.SetRowSpan(startButton, 2);
            _layout.Children_Add(startButton, 0, 0);


            if (Arena.Debug)
            {
                var debugButton = new ImageScanButton(Color.Yellow)
                {
                    Source = ResourceHelper.GetImageSource("ic_action_refresh.png"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End
                };
                debugButton.Clicked += (c, e) => { DebugActionsHandler(); };
                Grid.SetRowSpan(debugButton, 2);
                _layout.Children_Add(debugButton, 0, 0);
            }

            //scan start button
            var button = new ImageScanButton(Color.Blue)
            {
                Source = ResourceHelper.GetImageSource("ic_action_new.png"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            button.Clicked += (c, e) => { StartScan(); };
            Grid.SetRowSpan(button, 2);
            _layout.Children_Add(button, 0, 0);

            return _layout;
        }

        private void ReloadData()
        {
            // Replaces the whole table root each time. It builds one section with the order code
            // cell and one with a cell per item in list order, newest first.
            _table.Root =
                new TableRoot
                {
                    new TableSection("Order data") { CreateHeaderCell() },
                    new TableSection("Order items") {
                        Data.Current.Items.Select(item => CreateItemCell(item))
                    }
                };
        }

        private Cell CreateHeaderCell()
        {
            return new ActionCell("Code: " + Data.Current.Code, () => OrderHeaderClickedHandler());
        }

        private Cell CreateItemCell(Item item)
        {
            // Item cells show the barcode and name, with "Id) time stamp" as detail. Tapping a
            // cell opens the delete sheet.
            return new ActionCell(item.Barcode + "      " + item.Name, () => OrderItemClickedHandler(item))
            {
                Detail = $"{item.Id}) {item.TimeStampString()}"
            };
        }

        private void DebugActionsHandler()
        {
            var sheet = new ActionSheetBuilder();
			sheet.AddCancel();
			sheet.AddCommand("Debug: Add", DebugAddHandler);
			sheet.AddCommand("Debug: Beep OK", DebugBeepOkHandler);
			sheet.AddCommand("Debug: Beep Error", DebugBeepErrorHandler);
			sheet.Show(this);
        }

        private void ToolbarActionsHandler()
        {
            var sheet = new ActionSheetBuilder();
            sheet.AddCancel();
            sheet.AddCommand("Export", ExportHandler);
            sheet.AddCommand("About", AboutHandler);
            sheet.Show(this);
        }

        private void ScanScannedHandler(string barcode)
        {
            // False covers both a duplicate barcode and one the Parser can't read. Either way only
            // the error sound plays and the table isn't rebuilt.
            if (Data.Current.AddItem2(barcode))
            {
                Beeper.Ok();
                ReloadData();
            }
            else
            {
                Beeper.Error();
            }
        }

        private void OrderHeaderClickedHandler()
        {
            EditOrderCode();
        }

        private void OrderItemClickedHandler(Item item)
        {
            var sheet = new ActionSheetBuilder();
            sheet.AddCancel();
            sheet.AddDestruction("Delete", () => ItemDeleteHandler(item));
            sheet.Show(this);
        }

        private async void EditOrderCode()
        {
            // Cancel yields null and leaves the code untouched. An empty entry is accepted and
            // saved.
            var result = await DisplayPromptAsync("JalreZo", "Order code", "OK", "Cancel", initialValue: Data.Current.Code);

            if (result == null)
                return;

            Data.Current.SetCode(result);
            ReloadData();
            
        }

        private async void ClearAllHandler()
        {
            var question = "Delete all order items?";

            // Nothing is deleted unless the user confirms.
            if (!await DisplayConfirmationAlert(question))
                return;

            Data.Current.ClearItems();
            ReloadData();

        }

        private async void ExportHandler()
        {
            // Each warning is asked separately, so an empty code and an empty list can mean two
            // prompts. Declining either one stops the export.
            if (string.IsNullOrEmpty(Data.Current.Code))
            {
                var q1 = "Order code is empty. Continue?";
                if (!await DisplayConfirmationAlert(q1))
                    return;
            }

            if (Data.Current.Items.Count == 0)
            {
                var q2 = "No records. Continue?";
                if (!await DisplayConfirmationAlert(q2))
                    return;
            }
            Data.Export();
        }

        private void ItemDeleteHandler(Item item)
        {
            Data.Current.DeleteItem(item);
            ReloadData();
        }

        /// <summary>
        /// Only Granted lets scanning start; any other status returned here ends in an alert.
        /// </summary>
        private async Task<PermissionStatus> CheckAndRequestCameraPermission()
        {
            var p = await Permissions.CheckStatusAsync<Permissions.Camera>();

            if (p == PermissionStatus.Granted)
                return p;

            if (p == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS once a permission has been denied it may not be requested again from the application
                return p;
            }

            p = await Permissions.RequestAsync<Permissions.Camera>();

            return p;
        }

        private async void StartScan()
        {
            // A non-null _scan means a scanner is already shown, so a second tap doesn't stack
            // another one.
            if (_scan != null)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            if (await CheckAndRequestCameraPermission() != PermissionStatus.Granted)
            {
                await DisplayAlert("Camera access is not granted");
                return;
            }

            // The scanner takes 68% of the screen height, e.g. 544 for a height of 800, in the
            // auto-sized row 1.
            _scan = new ScanView(this) { HeightRequest = JalreZoLib.JalreZoSizes.ScreenHeight * .68 };
            _scan.Scanned += ScanScannedHandler;
            _layout.Children_Add(_scan, 0, 0);
            Grid.SetRow(_scan, 1);
        }

        public void StopScan()
        {
            if (_scan == null)
                return;

            // Order matters: remove the view from the layout, dispose it to stop the focus timer,
            // then clear the field so StartScan can open a new view.
            _layout.Children.Remove(_scan);
            _scan.Dispose();
            _scan = null;
        }

        private void AboutHandler()
        {
            var version = AppVersion.GetAppVersionString(false);
            DisplayAlert(version);
        }

        private void DebugAddHandler()
        {
            // Calls AddItem directly, skipping AddItem2's duplicate check, then rebuilds the table
            // once.
            Data.Current.AddItem(Guid.NewGuid().ToString());
            Data.Current.AddItem(Guid.NewGuid().ToString());
            Data.Current.AddItem(Guid.NewGuid().ToString());
            Data.Current.AddItem(Guid.NewGuid().ToString());
            ReloadData();
        }

        private void DebugBeepOkHandler()
        {
            Beeper.Ok();
        }

        private void DebugBeepErrorHandler()
        {
            Beeper.Error();
        }

        /// <summary>
        /// Must be called before the page is used. Calling it again would add the two toolbar items
        /// a second time and rebuild the layout.
        /// </summary>
        public void Init(System.Action tapCallback)
        {
            ToolbarItems.Add(new ToolbarItem { Text = "Export", Command = new Command(ExportHandler) });
            // The back item simply runs the caller's callback.
            ToolbarItems.Add(new ToolbarItem { Text = "Back to App", Command = new Command(tapCallback) });
            Content = CreateContent();
            ReloadData();
        }
    }
}
