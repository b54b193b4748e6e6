/*
 * Row of color radio buttons plus a random toggle, laid out as a six-column grid. Column 0 holds
 * the background button, column 1 the random button, and columns 2 to 5 the four numbered color
 * buttons. A column is hidden by giving it zero width. UpdateView sets column widths and colors
 * from the effect's colors, background flag and random flag, and disables the color buttons while
 * random is on. Clicks make the background and color buttons behave as one radio group:
 * ColorButtonClicked reports a 0-based index plus the new selected state, and RandomButtonClicked
 * reports the random state and whether the background button is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
    public class EffectEditorView : Grid
    {
        public Action<bool, bool> RandomButtonClicked;

        private bool _hasBackground;
        private bool _hasRandom;

        private readonly RandomButton _randomButton;
        private readonly ColorRadioButton _backgroundButton;
        private readonly List<ColorRadioButton> _colorButtons;

        private ColorRadioButton _currentColorButton;

        public event EventHandler<ColorRadioButtonEventArgs> ColorButtonClicked;
        private double Spacing => SelmerelSizes.EffectEditorBorderWidth / 2;

        public EffectEditorView()
        {
            ColumnSpacing = 0;
            HeightRequest = SelmerelSizes.EffectEditorHeight;
            _colorButtons = new List<ColorRadioButton>();

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
            };
            // The negative outer margin cancels the Spacing margin on each child, so the outermost
            // buttons line up with the row's edges.
            Margin = new Thickness(-Spacing, 0);

            _backgroundButton = new ColorRadioButton
            {
                Text = Localization.Current.color_background,
                Margin = new Thickness(Spacing, 0),
                ButtonPadding = new Thickness(SelmerelSizes.EffectEditorBorderWidth * 2, 0),

            };
            _backgroundButton.Clicked += (s, e) => ColorButtonClickedHandler(_backgroundButton);

            _randomButton = new RandomButton
            {
                Margin = new Thickness(Spacing, 0),
                Command = new Command(RandomButtonClickedHandler)
            };
            Children.Add(_backgroundButton, 0, 0);
            Children.Add(_randomButton, 1, 0);

            for (int i = 2; i < 6; i++)
            {
                ColorRadioButton colorButton = new ColorRadioButton
                {
                    Text = string.Format(Localization.Current.color_indexed, i - 1),
                    Margin = new Thickness(Spacing, 0)
                };
                colorButton.Clicked += (s, e) => ColorButtonClickedHandler(colorButton);
                Children.Add(colorButton, i, 0);

                _colorButtons.Add(colorButton);
            }
        }

        public void UpdateView(Color[] colors, bool hasRandom, bool hasBackground, bool randomEnabled)
        {
            _hasBackground = hasBackground;
            _hasRandom = hasRandom;

            UpdateColorButtons(colors);
            UpdateBackgroundAndRandomButtons(colors.First(), randomEnabled);

            // Color buttons are disabled only when the effect supports random and random is on.
            EnableDisableColorButtons(!hasRandom || !randomEnabled);
            if (!randomEnabled)
            {
                SelmerelNavigation.Current.ShowHint(Hint.EffectEditor, _colorButtons.First());
            }

            // Deselecting here changes only the visual state. No ColorButtonClicked is raised.
            if (hasRandom && randomEnabled && _currentColorButton != null)
            {
                _currentColorButton.IsSelected = false;
            }
        }

        private void UpdateColorButtons(Color[] colors)
        {
            for (int i = 0; i < _colorButtons.Count; i++)
            {
                ColorRadioButton colorButton = _colorButtons[i];
                int colorColumn = Grid.GetColumn(colorButton);
                // Example: two colors give columns 2 and 3 a Star width and columns 4 and 5 a zero
                // width.
                GridLength columnWidth = i < colors.Length
                    ? GridLength.Star
                    : new GridLength(0);

                ColumnDefinitions[colorColumn].Width = columnWidth;
                if (i <= colors.Length - 1)
                {
                    colorButton.Color = colors[i];
                }
            }
            if (_currentColorButton != null)
            {
                // If the selected button has been hidden, the button for the last color becomes
                // the current one. The handler then toggles it and raises ColorButtonClicked for
                // it.
                if (!CurrentButtonVisible)
                {
                    _currentColorButton.IsSelected = false;
                    _currentColorButton = _colorButtons[colors.Length - 1];
                    ColorButtonClickedHandler(_currentColorButton);
                }
            }
        }

        /// <summary>
        /// The background button counts as visible through the background flag. A color button
        /// counts as visible when its column has a Star width.
        /// </summary>
        private bool CurrentButtonVisible => _currentColorButton == _backgroundButton
            ? _hasBackground
            : ColumnDefinitions[Grid.GetColumn(_currentColorButton)].Width.IsStar;

        private void UpdateBackgroundAndRandomButtons(Color backgroundColor, bool randomEnabled)
        {
            ColumnDefinitions[0].Width = _hasBackground ? GridLength.Auto : new GridLength(0);
            // With a background, color 1's column is collapsed and the background button takes its
            // place at index 0.
            ColumnDefinitions[2].Width = _hasBackground ? new GridLength(0) : GridLength.Star;
            ColumnDefinitions[1].Width = _hasRandom ? GridLength.Star : new GridLength(0);

            _backgroundButton.IsVisible = _hasBackground;
            _randomButton.IsVisible = _hasRandom;
            _colorButtons[0].IsVisible = !_hasBackground;


            if (_hasBackground)
            {
                _backgroundButton.Color = backgroundColor;
            }

            _randomButton.IsSelected = randomEnabled;
        }

        public void SetColor(int index, Color color)
        {
            try
            {
                _colorButtons[index].Color = color;
                // Index 0 also recolors the background button while a background is shown,
                // matching the handler's mapping of the background button to index 0. An index
                // outside the list throws and is reported with the list count.
                if (_hasBackground && index == 0)
                {
                    _backgroundButton.Color = color;
                }
            }
            catch (Exception e)
            {
                Tiamat.ShitHappens(e, $"{nameof(index)}={index}; {nameof(_colorButtons)}.Count={_colorButtons.Count}");
            }
        }

        private void ColorButtonClickedHandler(ColorRadioButton button)
        {
            _currentColorButton = button;
            // Clicking the current button again toggles it off. Every other ColorRadioButton,
            // including the background button, is deselected.
            _currentColorButton.IsSelected = !_currentColorButton.IsSelected;

            foreach (var otherColorButton in AllColorButtons.Where(x => x != _currentColorButton))
            {
                otherColorButton.IsSelected = false;
            }

            int buttonIndex = _colorButtons.IndexOf(_currentColorButton);
            // The background button is not in _colorButtons, so IndexOf gives -1 for it. It is
            // reported as index 0 instead.
            if (_currentColorButton == _backgroundButton)
            {
                buttonIndex = 0;
            }
            var buttonArgs = new ColorRadioButtonEventArgs
            {
                ButtonIndex = buttonIndex,
                IsSelected = _currentColorButton.IsSelected
            };
            ColorButtonClicked?.Invoke(button, buttonArgs);
        }

        private void RandomButtonClickedHandler()
        {
            _randomButton.IsSelected = !_randomButton.IsSelected;
            if (_randomButton.IsSelected)
            {
                // Turning random on deselects every color button without raising
                // ColorButtonClicked.
                foreach (var colorButton in AllColorButtons)
                {
                    colorButton.IsSelected = false;
                }
            }
            EnableDisableColorButtons(!_randomButton.IsSelected);
            RandomButtonClicked?.Invoke(_randomButton.IsSelected, _backgroundButton.IsSelected);

            if (!_randomButton.IsSelected)
            {
                SelmerelNavigation.Current.ShowHint(Hint.EffectEditor, _colorButtons.First());
            }
        }

        /// <summary>
        /// This takes the ColorRadioButton children of the grid, so it includes the background
        /// button and leaves out the random button.
        /// </summary>
        private IEnumerable<ColorRadioButton> AllColorButtons => Children.Where(x => x is ColorRadioButton).Cast<ColorRadioButton>();

        private void EnableDisableColorButtons(bool enable)
        {
            for (int i = 0; i < _colorButtons.Count; i++)
            {
                // While a background is shown, color button 0 is left as it is, since the
                // background button replaces it.
                if (!(i == 0 && _hasBackground))
                {
                    _colorButtons[i].IsEnabled = enable;
                }
            }
        }
        public void HideColorSelector()
        {
            if (_currentColorButton != null && _currentColorButton.IsSelected)
            {
                // Re-running the click handler on the selected button toggles it off and raises
                // ColorButtonClicked with IsSelected false.
                ColorButtonClickedHandler(_currentColorButton);
            }
        }
    }
}
