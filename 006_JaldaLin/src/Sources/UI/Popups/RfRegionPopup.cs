using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class RfRegionPopup : SelmerelPopup
    {
        private RadioButton _currentButton;

        private readonly Button _ok;

        public RfRegionPopup()
        {
            IsModal = true;

            Title = Localization.Current.rf_region_title;

            this.AddButton(Localization.Current.general_cancel, CancelHandler);
            _ok = this.AddButton(Localization.Current.general_ok, OkHandler);
            _ok.IsEnabled = false;

            FirmwareVersion version = App.Current.Service.FirmwareVersion;
            bool esp32 = (version != null && version.Type == VersionType.ESP32);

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
                Text = esp32 ? Utils.Esp32OrBox(Localization.Current.rf_region_russian_box_warning) : Localization.Current.rf_region_warning1,
                TextColor = App.Colors.TextColor,
                FontSize = App.Sizes.Small,
            }, 1, 0);
            part2.Children.Add(new SelmerelLabel()
            {
                Text = Localization.Current.rf_region_warning2,
                TextColor = App.Colors.TextColor,
                FontSize = App.Sizes.Small,
            }, 1, 2);

            StackLayout list2 = new StackLayout
            {
                Spacing = 10
            };

            RadioFreqRegion[] regions = esp32 ? new RadioFreqRegion[] { RadioFreqRegion.UR } : new RadioFreqRegion[] {
                RadioFreqRegion.ST1,
                RadioFreqRegion.ST2,
                RadioFreqRegion.ST3,
                RadioFreqRegion.SRP,
                RadioFreqRegion.JP,
                RadioFreqRegion.KR,
                RadioFreqRegion.UR
            };

            RadioFreqRegion current = SelmerelPref.RfRegion;

            foreach (RadioFreqRegion region in regions)
            {
                RadioButton button = new RadioButton();
                button.Tag = region;
                button.Clicked += ButtonClickedHandler;
                button.FormatTitle = RegionToString(region);
                if (current == region)
                {
                    SetCurrentButton(button);
                }
                list2.Children.Add(button);
            }

            part2.Children.Add(list2, 1, 1);

            Grid.SetRowSpan(part2.Children[0], 3);

            ScrollView scroller = new ScrollView()
            {
                Content = part2,
            };

            Content = scroller;
        }

        private string RegionToString(RadioFreqRegion region)
        {
            switch (region)
            {
                case RadioFreqRegion.UR: return Localization.Current.rf_region_option_ru;
                case RadioFreqRegion.ST1: return Localization.Current.rf_region_option_eu;
                case RadioFreqRegion.ST2: return Localization.Current.rf_region_option_us;
                case RadioFreqRegion.ST3: return Localization.Current.rf_region_option_is;
                case RadioFreqRegion.SRP: return Localization.Current.rf_region_option_si;
                case RadioFreqRegion.JP: return Localization.Current.rf_region_option_jp;
                case RadioFreqRegion.KR: return Localization.Current.rf_region_option_ko;
            }
            return "--";
        }

        private void SetCurrentButton(RadioButton button)
        {
            _currentButton = button;
            _currentButton.State = RadioButtonState.Selected;
            _ok.IsEnabled = true;
        }

        private void ButtonClickedHandler(object sender, EventArgs e)
        {
            RadioButton button = (RadioButton)sender;
            if (_currentButton != null)
            {
                _currentButton.State = RadioButtonState.Unselected;
            }
            SetCurrentButton(button);
        }

        private void OkHandler(object sender, EventArgs e)
        {
            RadioFreqRegion region = (RadioFreqRegion)_currentButton.Tag;
            if (region != SelmerelPref.RfRegion)
            {
                PopupResult = PopupResult.OK;
                App.Current.Service.SetRegion(region);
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
