/*
 * Shows the firmware chosen for a product and loads it into the shared legacy lights updater
 * before the user may continue. PushForProduct offers the product's versions in an action sheet
 * and pushes a page for the picked one. On every appearance, Load stops the magic packet, checks
 * that an RF region is set and feeds the firmware stream to the updater. It then shows the product
 * name and version and enables Next only after all of that succeeds. Next leads to the magic page,
 * and any error shows an alert and returns to the root page.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightsFirmwareUpdateLegacyLoadPage : SelmerelPage
    {
        private readonly ProductFirmware _firmware;
        private readonly Label _info;
        private readonly TextButton _nextButton;

        /// <summary>
        /// The page is pushed from the action sheet callback, so nothing opens until a version is
        /// picked.
        /// </summary>
        public static void PushForProduct(Product product)
        {
            var builder = new ProductFirmwaresActionSheetBuilder();

            builder.AddProductVersionsCommands(product, (version) =>
            {
                SelmerelNavigation.PushAsync(CreateForProduct(product, version));
            });
            builder.Show();
        }

        private static LightsFirmwareUpdateLegacyLoadPage CreateForProduct(Product product, FirmwareVersion version)
        {
            return new LightsFirmwareUpdateLegacyLoadPage(product.Firmwares.GetFirmware(version));
        }

        public static LightsFirmwareUpdateLegacyLoadPage CreateForFirmware(ProductFirmware firmware)
        {
            return new LightsFirmwareUpdateLegacyLoadPage(firmware);
        }

        private LightsFirmwareUpdateLegacyLoadPage(ProductFirmware firmware) : base(true)
        {
            _firmware = firmware;

            Title = Localization.Current.sidebar_update_lights;

            var note = new SelmerelLabel
            {
                TextColor = SelmerelColors.TextColor,
                FontSize = SelmerelSizes.Small,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = Localization.Current.lights_update_legacy_loaded,
            };
            var info = new SelmerelLabel
            {
                TextColor = SelmerelColors.TextColor,
                FontSize = SelmerelSizes.Small,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
            };
            _info = info;

            var cancelButton = new TextButton
            {
                TextColor = SelmerelColors.TextColor,
                Text = Localization.Current.general_cancel,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            cancelButton.Clicked += CancelButtonOnClickedHandler;

            // Next starts disabled and is enabled only at the end of a successful Load.
            var nextButton = new TextButton
            {
                TextColor = SelmerelColors.TextColor,
                Text = Localization.Current.general_next,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = false,
            };
            _nextButton = nextButton;
            _nextButton.Clicked += NextButtonOnClickedHandler;

            // Row 1 stays empty as a spacer. The note spans both columns of row 0, the info label
            // sits in row 2 and the two buttons share row 3.
            var grid = new Grid
            {
                Padding = SelmerelSizes.EditorPadding,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = GridLength.Star },
                },
            };
            grid.Children.Add(note);
            grid.Children.Add(info, 0, 2);
            grid.Children.Add(cancelButton, 0, 3);
            grid.Children.Add(nextButton, 1, 3);
            Grid.SetColumnSpan(note, 2);
            Grid.SetColumnSpan(info, 2);

            SetScrollContent(grid);
        }

        /// <summary>
        /// Load runs on every appearance, so coming back from the magic page reloads the firmware
        /// and stops the packet that page started.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Load();
        }

        private void CancelButtonOnClickedHandler(object sender, EventArgs e)
        {
            SelmerelNavigation.PopAsync();
        }

        private void NextButtonOnClickedHandler(object sender, EventArgs e)
        {
            SelmerelNavigation.PushAsync(new LightsFirmwareUpdateLegacyMagicPage(_firmware));
        }

        /// <summary>
        /// Declared async void so it can await the alert. Every exception is caught here because no
        /// caller awaits this method.
        /// </summary>
        private async void Load()
        {
            try
            {
                _nextButton.IsEnabled = false;

                var updater = CoreService.Current.LightsUpdaterLegacy;
                updater.StopMagicPacket();

                // The DEFAULT_255 region counts as unknown and stops the load with an error.
                if (SelmerelPref.RfRegion == RadioFreqRegion.DEFAULT_255)
                {
                    throw new Exception("RF Region unknown");
                }

                // The firmware stream is disposed as soon as ProcessUpdate returns.
                using (var stream = _firmware.GetValueStream())
                {
                    updater.ProcessUpdate(stream);
                }

                var firmwareInfo = updater.Info;
                string productNameLabel;
                FirmwareVersion versionLabel;

                productNameLabel = firmwareInfo.ProductName;
                versionLabel = firmwareInfo.Version;

                productNameLabel = _firmware.Product.Name;
                versionLabel = _firmware.Version;

                _info.Text = String.Format("{0} V{1} ({2} KB)", productNameLabel, versionLabel, firmwareInfo.BytesTotal / 1024);
                _info.Text = String.Format("{0} V{1}", productNameLabel, versionLabel);

                _nextButton.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // The alert is awaited before popping back to the root page.
                await SelmerelNavigation.Current.DisplayAlert(ex.Message);
                SelmerelNavigation.PopToRootAsync();
            }
        }
    }
}
