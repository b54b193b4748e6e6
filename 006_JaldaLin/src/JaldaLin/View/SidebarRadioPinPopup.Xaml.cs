/*
 * Lets the user choose a four-digit pin with one wheel picker per digit. Each picker lists 0 to 9,
 * so a picker's selected index is its digit. The constructor splits the given pin, padded to four
 * digits, into the initial selections, and Pin joins the four selected indexes back into a number.
 * OK and Cancel only set PopupResult and close, so callers read Pin after an OK result. A
 * developer feature flag adds a button that selects 9999 and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Use this popup to set 4 digit security pin for Ocean MX (set pin).
    /// </summary>
    public class SidebarRadioPinPopup : SelmerelPopup
    {
        private readonly List<int> _source;
        private readonly List<PickerView> _pickers;

        /// <summary>
        /// Selections 0, 4, 2, 7 join to "0427", which parses to 427, so the leading zero is not
        /// kept in the int.
        /// </summary>
        public int Pin => int.Parse(string.Join(string.Empty, _pickers.Select(x => x.SelectedIndex).ToArray()));

        /// <summary>
        /// With this popup, user can set security pin.
        /// Pin is 4 digit number.
        /// Presents user with 4 pickers digits, very similar GSM pin dialog.
        /// Number range 0000 - 9999.
        /// </summary>
        /// <param name="pin">Current pin setting</param>
        public SidebarRadioPinPopup(int pin)
        {
            // Each item's value equals its index, which both the constructor and Pin rely on when
            // treating SelectedIndex as the digit.
            _source = new List<int>
            {
                0, 1, 2, 3, 4, 5, 6, 7, 8, 9
            };
            IsModal = true;

            Title = Localization.Current.sidebar_radio_pin;

            Grid layout = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    },
                    new RowDefinition
                    {
                        Height = SelmerelSizes.RadioPinPickerHeight
                    },
                }
            };

            SelmerelLabel info = new SelmerelLabel
            {
                TextColor = SelmerelColors.TextColor,
                Text = Localization.Current.sidebar_radio_pin_description
            };

            _pickers = new List<PickerView>();
            // For example, 427 formats as "0427" and becomes [0, 4, 2, 7]. A value above 9999,
            // such as 12345, gives five digits, and only the first four are used by the loop.
            var digits = pin.ToString("0000").Select(digit => int.Parse(digit.ToString())).ToArray();
            for (int i = 0; i < 4; i++)
            {
                PickerView p = new PickerView
                {
                    FontSize = SelmerelSizes.Small,
                    ItemsSource = _source,
                    SelectedIndex = digits[i],
                };
                _pickers.Add(p);

                // Pickers go into columns 0 to 3 of row 1, which is sized by RadioPinPickerHeight.
                layout.Children.Add(p, i, 1);
            }
            // Added without a position, so it lands in column 0, row 0; the span stretches it
            // across all four picker columns.
            layout.Children.Add(info);
            Grid.SetColumnSpan(info, 4);

            Content = layout;

            AddButton(Localization.Current.general_cancel, CancelHandler);
            AddButton(Localization.Current.general_ok, ConfirmHandler);

            if (AppFeatures.Dev.DeveloperPin9999)
            {
                AddButton("9999", DeveloperPin9999Handler);
            }
        }

        #region Event handling

        private void CancelHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        private void ConfirmHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.OK;
            Close();
        }

        private void DeveloperPin9999Handler(object sender, EventArgs e)
        {
            // Index 9 in every picker makes Pin return 9999 before the OK result is set.
            _pickers[0].SelectedIndex = 9;
            _pickers[1].SelectedIndex = 9;
            _pickers[2].SelectedIndex = 9;
            _pickers[3].SelectedIndex = 9;
            PopupResult = PopupResult.OK;
            Close();
        }
        #endregion
    }
}
