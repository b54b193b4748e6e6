/*
 * A popup that sets the identify preferences. A switch sets the identify mode preference to
 * PartyMode or Hologram. A three-by-three grid of color buttons, usable only in PartyMode, sets
 * the identify color preference. Preferences are written at once on each toggle or click, and the
 * OK button only closes the popup with a primary result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selmerel.Core;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class IdentifyOptionsPopup : SelmerelPopup
    {
        /// <summary>
        /// The property is expression-bodied, so a new list is built on every read. Its order fixes
        /// the grid positions, and each entry's Color is what a click is matched by.
        /// </summary>
        private static List<(standalone_identify_color_e, Color)> ColorList => new List<(standalone_identify_color_e, Color)>
        {
            (standalone_identify_color_e.White , Colors.White),
            (standalone_identify_color_e.Red   , Colors.Red),
            (standalone_identify_color_e.Green , Colors.Green),
            (standalone_identify_color_e.Blue  , Colors.Blue),
            (standalone_identify_color_e.Cyan  , Colors.Cyan),
            (standalone_identify_color_e.Fuchsia, Colors.Magenta),
            (standalone_identify_color_e.Yellow, Colors.Yellow),
            (standalone_identify_color_e.Hologram, Colors.Black),
            (standalone_identify_color_e.PartyModeEX, Colors.Violet),
        };

        private readonly SwitchButton _mode;
        private readonly Grid _colors;

        public IdentifyOptionsPopup()
        {
            Title = LocalizationTodo.TODO("Highlighting Options");

            var grid = new Grid
            {
                Padding = 6,
                RowSpacing = 10,
                RowDefinitions =
                {
                    new RowDefinition{Height = GridLength.Auto },
                    new RowDefinition{Height = GridLength.Auto }
                }
            };

            _colors = CreateColors(SelmerelPref.identify_color);
            _mode = new SwitchButton(Localization.Current.siren, Localization.Current.todo_highlight);
            _mode.Toggled += ModeOnToggled;
            // The handler is attached before IsToggled is set from the stored mode. UpdateColors
            // is called at the end anyway, so the color grid matches the mode either way.
            _mode.IsToggled = SelmerelPref.identify_mode == standalone_identify_mode_e.PartyMode;

            grid.Children.Add(_mode, 0, 0);
            grid.Children.Add(_colors, 0, 1);

            AddButton(Localization.Current.general_ok, (sender, args) =>
            {
                SetPopupResult(PopupResult.Primary);
                Close();
            });

            Content = grid;
            UpdateColors();
        }

        private void ModeOnToggled(object sender, EventArgs e)
        {
            SelmerelPref.identify_mode = _mode.IsToggled ? standalone_identify_mode_e.PartyMode : standalone_identify_mode_e.Hologram;
            UpdateColors();
        }

        private void UpdateColors()
        {
            _colors.IsEnabled = _mode.IsToggled;
            // Outside PartyMode the colors are disabled and faded to 10% opacity rather than
            // hidden.
            _colors.Opacity = _mode.IsToggled ? 1 : .1;
        }

        private Grid CreateColors(standalone_identify_color_e selected)
        {
            const int columns = 3;

            var grid = new Grid
            {
                RowSpacing = 10,
                ColumnSpacing = 10,
                RowDefinitions =
                {
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var row = 0;
            var column = 0;
            for (int i = 0; i < ColorList.Count; i++)
            {
                var pair = ColorList[i];
                var isSelected = pair.Item1 == selected;
                var item = new ColorRadioButton
                {
                    Padding = 0,
                    IsSelected = isSelected,
                    Color = pair.Item2,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                item.Clicked += ItemOnClicked;

                // Positions run row by row: index 0 sits at (0,0), 1 and 2 move right, and 3 wraps
                // to column 0 of row 1, so the nine colors fill the three rows.
                if (i > 0)
                {
                    if (i % columns == 0)
                    {
                        column = 0;
                        row++;
                    }
                    else
                    {
                        column++;
                    }
                }

                grid.Children.Add(item, column, row);
            }

            return grid;
        }

        private void ItemOnClicked(object sender, EventArgs e)
        {
            if (!(sender is ColorRadioButton item)) return;

            // The clicked button is matched by Color. If nothing matched, FirstOrDefault returns a
            // default tuple, and its default enum value would be stored.
            SelmerelPref.identify_color = ColorList.FirstOrDefault(c => c.Item2 == item.Color).Item1;

            // The children are copied before looping, and a color button is marked selected only
            // if it is the clicked one, so exactly one stays selected.
            foreach (var child in _colors.Children.ToList())
            {
                if (child is ColorRadioButton cb)
                    cb.IsSelected = cb == item;
            }
        }
    }
}
