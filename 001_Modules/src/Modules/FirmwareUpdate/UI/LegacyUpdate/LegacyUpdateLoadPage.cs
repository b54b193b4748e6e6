/*
 * Lets the user pick a firmware version for a legacy product, loads that firmware and arms the
 * legacy updater before moving on. PushForProduct shows an action sheet of the available versions.
 * Choosing one builds the page through CreateForProduct and pushes it, while CreateForFirmware
 * builds the page directly from a known firmware. Each time the page appears, Load parses the
 * firmware stream, shows the product and version, enables Next and hands the parsed context to
 * LegacyUpdater.Current. Next pushes LegacyUpdateMagicPage, and any failure while loading shows
 * the exception message and returns to the root page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace JaldaLin
{
    public class LegacyUpdateLoadPage : SelmerelPage
    {
        public static void PushForProduct(Product product)
        {
            var sheet = SelmerelNavigation.Current.CreateActionSheet().AddCancel();
            // The callback runs only when the user taps a version entry, so cancelling the sheet
            // pushes nothing.
            AddProductVersionsCommands(sheet, product, version =>
            {
                var page = CreateForProduct(product, version);
                SelmerelNavigation.Current.PushAsync(page);
            });

            sheet.Display();
        }

        /// <summary>
        /// Adds up to three entries in the fixed order latest, last, custom, and skips any that the
        /// firmware list returns as null. If all three are null, the sheet offers only Cancel.
        /// Entries are not de-duplicated, so if latest and last are the same version, both appear.
        /// </summary>
        private static void AddProductVersionsCommands(SelmerelAlert sheet, Product product, Action<FirmwareVersion> callback)
        {
            var firmwares = product.Firmwares;

            var latest = firmwares.GetLatest();
            var last = firmwares.GetLast();
            var custom = firmwares.GetCustom();

            var options = new List<FirmwareVersionAndText>();

            if (latest != null)
            {
                // The label uses the version's string form, so a latest version of 2.1 gives the
                // entry "to latest 2.1".
                options.Add(new FirmwareVersionAndText { Text = $"to latest {latest}", Version = latest });
            }

            if (last != null)
            {
                options.Add(new FirmwareVersionAndText { Text = $"to last {last}", Version = last });
            }

            if (custom != null)
            {
                options.Add(new FirmwareVersionAndText { Text = $"to custom {custom}", Version = custom });
            }

            foreach (var item in options)
            {
                // Each foreach iteration has its own item variable, so every entry's closure
                // passes its own version rather than the last one in the list.
                sheet.AddItem(item.Text, () => callback(item.Version));
            }
        }

        private static LegacyUpdateLoadPage CreateForProduct(Product product, FirmwareVersion version)
        {
            // Resolves the chosen version back to the product's firmware entry, which the page
            // keeps for loading and for the pages that follow.
            var firmware = product.Firmwares.GetFirmware(version);
            return new LegacyUpdateLoadPage(firmware);
        }

        public static LegacyUpdateLoadPage CreateForFirmware(ProductFirmware firmware)
        {
            return new LegacyUpdateLoadPage(firmware);
        }

        private readonly ProductFirmware _firmware;

        private readonly Label _info;
        private readonly TextButton _nextButton;

        /// <summary>
        /// The constructor is private, so pages are built only through the two factory methods. It
        /// only lays out controls and leaves loading to OnAppearing.
        /// </summary>
        private LegacyUpdateLoadPage(ProductFirmware firmware)
        {
            _firmware = firmware;

            Title = Localization.Current.sidebar_update_lights;

            var infoLabel = new SelmerelLabel()
            {
                Text = Localization.Current.lights_update_legacy_loaded,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            _info = new SelmerelLabel()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            var cancelButton = new TextButton()
            {
                Text = Localization.Current.general_cancel,
                TextColor = SelmerelColors.TextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            cancelButton.Clicked += CancelButtonOnClickedHandler;

            // Next starts disabled so it cannot be pressed before Load has parsed the firmware.
            _nextButton = new TextButton()
            {
                IsEnabled = false,
                Text = Localization.Current.general_next,
                TextColor = SelmerelColors.TextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            _nextButton.Clicked += NextButtonOnClickedHandler;

            // Children placed in column 1 give the grid two columns. Row 1 holds no child and acts
            // as a spacer between the description and the version text.
            var grid = new Grid
            {
                Padding = SelmerelSizes.EditorPadding,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            grid.Children.Add(infoLabel, 0, 0);
            grid.Children.Add(_info, 0, 2);
            grid.Children.Add(cancelButton, 0, 3);
            grid.Children.Add(_nextButton, 1, 3);

            Grid.SetColumnSpan(infoLabel, 2);
            Grid.SetColumnSpan(_info, 2);

            SetScrollContent(grid);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Load runs on every appearance, including when the user comes back from the magic
            // page. Each time, the firmware is parsed again and the updater is reloaded.
            Load();
        }

        private void CancelButtonOnClickedHandler(object sender, EventArgs e)
        {
            SelmerelNavigation.Current.PopAsync();
        }

        private void NextButtonOnClickedHandler(object sender, EventArgs e)
        {
            var page = new LegacyUpdateMagicPage(_firmware);
            SelmerelNavigation.Current.PushAsync(page);
        }

        private async void Load()
        {
            try
            {
                _nextButton.IsEnabled = false;
                // Stops any magic packet that LegacyUpdateMagicPage started, so coming back to
                // this page ends it.
                LegacyUpdater.Current.StopMagicPacket();

                // A region still at DEFAULT_255 counts as unknown and aborts loading through the
                // catch block below.
                if (SelmerelPref.sp_rf_region == RadioFreqRegion.DEFAULT_255)
                {
                    throw new Exception("RF Region unknown");
                }

                // The using block disposes the stream when it ends, after parsing and after the
                // context has gone to the updater.
                using (var stream = _firmware.GetValueStream())
                {
                    var context = LegacyLoader.LoadUpdate(stream);

                    string productName = _firmware.Product.Name;
                    var version = _firmware.Version;

                    _info.Text = $"{productName} V{version}";

                    _nextButton.IsEnabled = true;

                    LegacyUpdater.Current.LoadUpdate(context);
                }

            }
            catch (Exception e)
            {
                // Waits until the user dismisses the message before leaving. Popping to root
                // abandons the whole update flow instead of going back one page.
                await SelmerelNavigation.Current.DisplayAlert(e.Message);
                SelmerelNavigation.Current.PopToRootAsync();
            }
        }

        /// <summary>
        /// Pairs a version with its sheet label so all entries can be collected first and added to
        /// the sheet in one loop.
        /// </summary>
        private class FirmwareVersionAndText
        {
            public FirmwareVersion Version { get; set; }
            public string Text { get; set; }
        }
    }
}
