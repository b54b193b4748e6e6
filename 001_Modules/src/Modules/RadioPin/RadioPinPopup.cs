/*
 * Lets the user pick a four-digit radio pin, with one 0–9 picker per digit prefilled from the
 * current pin, and exposes the chosen digits as Pin. OK and Cancel close the popup with the
 * matching result. A developer feature flag adds two buttons that set a fixed pin and close with
 * Ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaLin
{
    public class RadioPinPopup : SelmerelPopup
    {
        private readonly List<PickerView> _pickers;

        /// <summary>
        /// Joins the SelectedIndex of each picker and parses the result. Because _source lists 0 to
        /// 9 in order, each index is the digit itself. For example, pickers 0, 4, 2, 7 give "0427",
        /// so Pin is 427 and the leading zero is lost.
        /// </summary>
        public int Pin
        {
            get
            {
                var pin = int.Parse(string.Join(string.Empty, _pickers.Select(x => x.SelectedIndex).ToArray()));
                return pin;
            }
        }

        private readonly List<int> _source = new List<int>()
        {
            0, 1, 2, 3,  4, 5, 6, 7,  8, 9,
        };

        public RadioPinPopup(int pin, bool sidebar)
        {
            IsModal = true;
            Title = Localization.Current.sidebar_radio_pin;

            var mainGrid = new Grid
            {
                IsClippedToBounds = true,
                ColumnSpacing = SelmerelSizes.StandardSpacing,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = SelmerelSizes.RadioPinPickerHeight },
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };

            var descriptionLabel = new SelmerelLabel
            {
                Text = sidebar ? Localization.Current.sidebar_radio_pin_description : Localization.Current.todo_choose_new_pin,
            };

            _pickers = new List<PickerView>();

            // Pads to four digits so the pickers match Pin: 427 becomes "0427", which gives the
            // digits 0, 4, 2, 7. A pin above 9999 has more digits, and only the first four are
            // used.
            int[] currentPin = pin.ToString("0000")
              .Select(digit => int.Parse(digit.ToString()))
              .ToArray();

            // Each picker sits in its own clipped grid in row 1, one per column.
            for (int i = 0; i < 4; i++)
            {
                var p = new PickerView
                {
                    FontSize = SelmerelSizes.Small,
                    ItemsSource = _source,
                    SelectedIndex = currentPin[i],
                };
                _pickers.Add(p);

                mainGrid.Children_Add(new Grid
                {
                    Padding = 0,
                    WidthRequest = SelmerelSizes.RuntimePicker,
                    HeightRequest = SelmerelSizes.RadioPinPickerHeight,
                    IsClippedToBounds = true,
                    Children = { p },
                }, i, 1);
            }

            // The description sits in row 0 across all four columns, and its text depends on
            // sidebar.
            mainGrid.Children_Add(descriptionLabel, 0, 0);
            Grid.SetColumnSpan(descriptionLabel, 4);

            Content = mainGrid;

            AddButton(Localization.Current.general_cancel, CancelHandler);
            AddButton(Localization.Current.general_ok, ConfirmHandler);

            // These buttons appear only when AppFeatures.Dev.DeveloperPin9999 is set. Each one
            // writes digits into the pickers so that Pin returns the chosen value, then closes
            // with Ok.
            if (AppFeatures.Dev.DeveloperPin9999)
            {
                AddButton("1964", DeveloperPin1964Handler);
                AddButton("9999", DeveloperPin9999Handler);
            }
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        private void ConfirmHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Ok;
            Close();
        }

        private void DeveloperPin9999Handler(object sender, EventArgs e)
        {
            _pickers[0].SelectedIndex = 9;
            _pickers[1].SelectedIndex = 9;
            _pickers[2].SelectedIndex = 9;
            _pickers[3].SelectedIndex = 9;
            PopupResult = PopupResult.Ok;
            Close();
        }

        private void DeveloperPin1964Handler(object sender, EventArgs e)
        {
            _pickers[0].SelectedIndex = 1;
            _pickers[1].SelectedIndex = 9;
            _pickers[2].SelectedIndex = 6;
            _pickers[3].SelectedIndex = 4;
            PopupResult = PopupResult.Ok;
            Close();
        }
    }
}
