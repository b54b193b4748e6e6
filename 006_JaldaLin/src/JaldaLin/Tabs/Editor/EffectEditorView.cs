/*
 * Lays out the effect editor's button row in a six-column grid: a background button, a random
 * button and four indexed colour buttons. UpdateView adapts the row to an effect by zeroing the
 * column widths of unused buttons. Clicks keep at most one colour button selected and report each
 * change through ColorButtonClicked with a colour slot index. The background button shares slot 0
 * with the first indexed button and replaces it in the layout when the effect has a background.
 * The random button reports through the RandomButtonClicked delegate and disables the indexed
 * buttons while it is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace JaldaLin
{
    public class EffectEditorView : Grid
    {
        public Action<bool, bool> RandomButtonClicked;
        public event EventHandler<ColorRadioButtonEventArgs> ColorButtonClicked;

        private bool _hasBackground;
        private bool _hasRandom;

        private double Spacing => App.Sizes.EffectEditorBorderWidth / 2;

        private readonly RandomButton _randomButton;
        private readonly ColorRadioButton _backgroundButton;

        private readonly List<ColorRadioButton> _colorButtons;
        private ColorRadioButton _currentColorButton;
        private IEnumerable<ColorRadioButton> AllColorButtons =>
            Children.Where(x => x is ColorRadioButton).Cast<ColorRadioButton>();

        public EffectEditorView()
        {
            ColumnSpacing = 0;
            HeightRequest = App.Sizes.EffectEditorHeight;
            _colorButtons = new List<ColorRadioButton>();
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            };
            // The negative margin cancels the outer half-spacing of the first and last buttons, so
            // the row lines up with its container.
            Margin = new Thickness(-Spacing, 0);

            _backgroundButton = new ColorRadioButton
            {
                Text = Localization.Current.color_background,
                Margin = new Thickness(Spacing, 0),
                Padding = new Thickness(App.Sizes.EffectEditorBorderWidth * 2, 0)
            };
            _backgroundButton.Clicked += (s, e) => ColorButtonClickedHandler(_backgroundButton);
            _randomButton = new RandomButton
            {
                Margin = new Thickness(Spacing, 0),
                Command = new Command(RandomButtonClickedHandler)
            };

            Children.Add(_backgroundButton, 0, 0);
            Children.Add(_randomButton, 1, 0);
            // Columns 2 to 5 hold colour slots 0 to 3; their labels count from 1.
            for (var i = 2; i < 6; i++)
            {
                var colorButton = new ColorRadioButton
                {
                    Text = string.Format(Localization.Current.color_indexed, i - 1 /* 1-based */),
                    Margin = new Thickness(Spacing, 0)
                };
                colorButton.Clicked += (s, e) => ColorButtonClickedHandler(colorButton);
                Children.Add(colorButton, i, 0);
                _colorButtons.Add(colorButton);
            }
        }

        public void UpdateView(Color[] colors, bool hasRandom, bool hasBackground, bool randomEnabled)
        {
            // The flags are stored first because UpdateColorButtons reads _hasBackground through
            // CurrentButtonVisible.
            _hasBackground = hasBackground;
            _hasRandom = hasRandom;
            UpdateColorButtons(colors);
            // Runs after UpdateColorButtons, so its width for column 2 overrides the one set there
            // when a background is present.
            UpdateBackgroundAndRandomButtons(colors.First(), randomEnabled);
            // Colour buttons stay usable unless the effect supports random and random is on.
            EnableDisableColorButtons(!hasRandom || !randomEnabled);
            if (!randomEnabled)
                App.Current.CorePage.ShowHint(Hints.HINT_EDITOR, _colorButtons.First());
            if (hasRandom && randomEnabled && _currentColorButton != null)
                _currentColorButton.IsSelected = false;
        }

        private void UpdateColorButtons(Color[] colors)
        {
            for (var index = 0; index < _colorButtons.Count; index++)
            {
                var colorButton = _colorButtons[index];
                var column = GetColumn(colorButton);
                // Only the first colors.Length buttons get a column; with two colours, columns 2
                // and 3 are star-sized and columns 4 and 5 have zero width.
                var width = index < colors.Length ? GridLength.Star : 0;
                ColumnDefinitions[column].Width = width;
                if (index <= colors.Length - 1)
                    colorButton.Color = colors[index];
            }

            if (_currentColorButton == null || CurrentButtonVisible) // скрыли текущий цвет?
                return;
            _currentColorButton.IsSelected = false;
            // Example: if the fourth button was selected and the effect now has two colours, the
            // second button is selected instead and the click is raised without scrolling.
            _currentColorButton = _colorButtons[colors.Length - 1]; // выделим крайний правый
            ColorButtonClickedHandler(_currentColorButton, false);
        }

        /// <summary>
        /// The background button counts as visible when the effect has a background; an indexed
        /// button counts as visible when its column is star-sized.
        /// </summary>
        private bool CurrentButtonVisible => _currentColorButton == _backgroundButton
            ? _hasBackground
            : ColumnDefinitions[GetColumn(_currentColorButton)].Width.IsStar;

        private void UpdateBackgroundAndRandomButtons(Color backgroundColor, bool randomEnabled)
        {
            ColumnDefinitions[0].Width = _hasBackground ? GridLength.Auto : 0;
            ColumnDefinitions[2].Width = _hasBackground ? 0 : GridLength.Star;
            ColumnDefinitions[1].Width = _hasRandom ? GridLength.Star : 0;
            _backgroundButton.IsVisible = _hasBackground;
            _randomButton.IsVisible = _hasRandom;
            _colorButtons[0].IsVisible = !_hasBackground;
            if (_hasBackground)
                _backgroundButton.Color = backgroundColor;
            _randomButton.IsSelected = randomEnabled;
        }

        public void SetColor(int index, Color color)
        {
            try
            {
                _colorButtons[index].Color = color;
                // Slot 0 also updates the background button when that button stands in for the
                // first indexed button.
                if (_hasBackground && index == 0)
                    _backgroundButton.Color = color;
            }
            catch (Exception e)
            {
                // Any exception, such as one from an index outside 0 to 3, is reported with the
                // index and button count instead of being rethrown.
                Tiamat.ShitHappens(e, $"index={index}; _colorButtons.Count={_colorButtons.Count}");
            }
        }

        private void ColorButtonClickedHandler(ColorRadioButton button, bool shouldScroll = true)
        {
            _currentColorButton = button;
            // Clicking the selected button again deselects it; every other colour button is
            // cleared, so at most one stays selected.
            _currentColorButton.IsSelected = !_currentColorButton.IsSelected;
            foreach (var b in AllColorButtons.Where(x => x != _currentColorButton))
                b.IsSelected = false;
            // IndexOf gives -1 for the background button, which is then mapped to slot 0.
            var index = _colorButtons.IndexOf(_currentColorButton);
            if (_currentColorButton == _backgroundButton)
                index = 0;
            ColorButtonClicked?.Invoke(button, new ColorRadioButtonEventArgs
            {
                ButtonIndex = index,
                IsSelected = _currentColorButton.IsSelected,
                ShouldScroll = shouldScroll
            });
        }

        private void RandomButtonClickedHandler()
        {
            _randomButton.IsSelected = !_randomButton.IsSelected;
            if (_randomButton.IsSelected)
            {
                // Switching random on clears every colour selection, including the background
                // button, before that button's state is read below.
                foreach (var c in AllColorButtons)
                    c.IsSelected = false;
            }

            EnableDisableColorButtons(!_randomButton.IsSelected);
            RandomButtonClicked?.Invoke(_randomButton.IsSelected, _backgroundButton.IsSelected);
            if (!_randomButton.IsSelected)
                App.Current.CorePage.ShowHint(Hints.HINT_EDITOR, _colorButtons.First());
        }

        private void EnableDisableColorButtons(bool enable)
        {
            for (var index = 0; index < _colorButtons.Count; index++)
                if (index != 0 || !_hasBackground)
                    _colorButtons[index].IsEnabled = enable;
        }

        public void HideColorSelector()
        {
            // Closing reuses the click path: toggling the selected button off raises
            // ColorButtonClicked with IsSelected false and no scrolling.
            if (_currentColorButton == null || !_currentColorButton.IsSelected)
                return;
            ColorButtonClickedHandler(_currentColorButton, false);
        }
    }
}
