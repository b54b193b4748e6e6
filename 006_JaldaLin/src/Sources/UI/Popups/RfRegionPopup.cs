/*
 * Lets the user pick the RF region from a list of radio buttons, marks the stored region if it is
 * offered, and applies a different choice through CoreService on OK. When the bridge firmware type
 * is RU, only RU_13 is offered and a different warning is shown. OK stays disabled until some
 * button is selected, so OkHandler can read _currentButton. The result is OK when the region
 * changed, None when the same region was confirmed, and Cancel when the popup was cancelled.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class RfRegionPopup : SelmerelPopup
    {
        /// <summary>
        /// The one selected button; ButtonClickedHandler clears it before selecting another, so at
        /// most one is marked.
        /// </summary>
        private TextRadioButton _currentButton;

        private readonly Button _ok;

        public RfRegionPopup()
        {
            IsModal = true;

            Title = Localization.Current.rf_region_title;

            this.AddButton(Localization.Current.general_cancel, CancelHandler);
            _ok = this.AddButton(Localization.Current.general_ok, OkHandler);
            // SetCurrentButton is the only place this is enabled. Example: with US_1 stored and RU
            // firmware, nothing is preselected, so OK stays disabled until RU_13 is clicked.
            _ok.IsEnabled = false;

            FirmwareVersion version = BridgeData.Current.FirmwareVersion;
            bool esp32 = (version != null && version.Type == VersionType.RU);

            // The icon column is 50 units wide; the first warning, the button list and the second
            // warning sit in rows 0 to 2 of column 1.
            Grid part2 = new Grid();

            part2.ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition() { Width = 50 },
            };

            part2.RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition() { Height = GridLength.Auto },
                new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) },
                new RowDefinition() { Height = GridLength.Auto },
            };
            part2.Children.Add(new Image() { Source = ResourceHelper.GetImageSource("icon_warning.png") });
            part2.Children.Add(new SelmerelLabel()
            {
                Text = esp32 ? Localization.Current.rf_region_russian_box_warning : Localization.Current.rf_region_warning1,
                TextColor = SelmerelColors.TextColor,
                FontSize = SelmerelSizes.Small,
            }, 1, 0);
            part2.Children.Add(new SelmerelLabel()
            {
                Text = Localization.Current.rf_region_warning2,
                TextColor = SelmerelColors.TextColor,
                FontSize = SelmerelSizes.Small,
            }, 1, 2);

            StackLayout list2 = new StackLayout
            {
                Spacing = 10
            };

            // The order here is the order the buttons appear in.
            RadioFreqRegion[] regions = esp32 ? new RadioFreqRegion[] { RadioFreqRegion.RU_13 } : new RadioFreqRegion[] {
                RadioFreqRegion.EU_0,
                RadioFreqRegion.US_1,
                RadioFreqRegion.IS_2,
                RadioFreqRegion.SI_11,
                RadioFreqRegion.JP_15,
                RadioFreqRegion.KO_14,
                RadioFreqRegion.RU_13
            };

            RadioFreqRegion current = SelmerelPref.sp_rf_region;

            foreach (RadioFreqRegion region in regions)
            {
                TextRadioButton button = new TextRadioButton();
                // The button carries its region, which OkHandler casts back.
                button.BindingContext = region;
                button.Clicked += ButtonClickedHandler;
                button.Text = RegionToString(region);
                // Selecting the stored region here also enables OK right away.
                if (current == region)
                {
                    SetCurrentButton(button);
                }
                list2.Children.Add(button);
            }

            part2.Children.Add(list2, 1, 1);

            // Children[0] is the warning icon, the first child added, and spanning three rows
            // keeps it beside all of the text.
            Grid.SetRowSpan(part2.Children[0], 3);

            ScrollView scroller = new ScrollView()
            {
                Content = part2,
            };

            Content = scroller;
        }

        /// <summary>
        /// Any region not listed here is shown as "--".
        /// </summary>
        public static string RegionToString(RadioFreqRegion region)
        {
            switch (region)
            {
                case RadioFreqRegion.RU_13: return Localization.Current.rf_region_option_ru;
                case RadioFreqRegion.EU_0: return Localization.Current.rf_region_option_eu;
                case RadioFreqRegion.US_1: return Localization.Current.rf_region_option_us;
                case RadioFreqRegion.IS_2: return Localization.Current.rf_region_option_is;
                case RadioFreqRegion.SI_11: return Localization.Current.rf_region_option_si;
                case RadioFreqRegion.JP_15: return Localization.Current.rf_region_option_jp;
                case RadioFreqRegion.KO_14: return Localization.Current.rf_region_option_ko;
            }
            return "--";
        }

        private void SetCurrentButton(TextRadioButton button)
        {
            _currentButton = button;
            _currentButton.IsSelected = true;
            _ok.IsEnabled = true;
        }

        private void ButtonClickedHandler(object sender, EventArgs e)
        {
            TextRadioButton button = (TextRadioButton)sender;
            if (_currentButton != null)
            {
                _currentButton.IsSelected = false;
            }
            SetCurrentButton(button);
        }

        private void OkHandler(object sender, EventArgs e)
        {
            RadioFreqRegion region = (RadioFreqRegion)_currentButton.BindingContext;
            // Only a real change is applied; confirming the stored region closes with None and
            // calls nothing.
            if (region != SelmerelPref.sp_rf_region)
            {
                PopupResult = PopupResult.OK;
                CoreService.Current.SetRegion(region);
            }
            else
            {
                PopupResult = PopupResult.None;
            }
            Close();
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }
    }
}
