/*
 * Lets the user choose how many pixels to drive: one, quarter, half or all, shown as a row of
 * radio buttons labeled with pixel counts. A click sets Pixels and raises PixelsChanged with the
 * new and the old value, while setting Pixels from code only moves the selection. SetPixelCounts
 * relabels the buttons and rebuilds the row, leaving out modes that the counts do not support.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxPixelsControl : Grid
    {
        /// <summary>
        /// Starts as Empty, so no button is selected until a value is set or clicked.
        /// </summary>
        private DmxPixels _pixels = DmxPixels.Empty;
        private bool _active = true;

        private readonly TextRadioButton _oneButton;
        private readonly TextRadioButton _quarterButton;
        private readonly TextRadioButton _halfButton;
        private readonly TextRadioButton _allButton;

        public event Action<DmxPixels, DmxPixels> PixelsChanged;

        public DmxPixels Pixels
        {
            get => _pixels;
            set
            {
                _pixels = value;
                UpdateSelectedButton();
            }
        }

        /// <summary>
        /// Enables or disables all four buttons; the selection highlight follows this flag only
        /// when Pixels is next set, because UpdateSelectedButton is not called here.
        /// </summary>
        public bool IsActive
        {
            get => _active;
            set
            {
                _active = value;
                _oneButton.IsEnabled = value;
                _quarterButton.IsEnabled = value;
                _halfButton.IsEnabled = value;
                _allButton.IsEnabled = value;
            }
        }

        /// <summary>
        /// These start at zero, so a first SetPixelCounts call with all zeros returns early and
        /// leaves the button texts unset.
        /// </summary>
        private int _pixelCountQuarter;
        private int _pixelCountHalf;
        private int _pixelCountAll;

        public DmxPixelsControl()
        {
            HeightRequest = App.Sizes.StandardHeight;

            // buttons
            _oneButton = new TextRadioButton();
            _oneButton.Clicked += OneButtonClickedHandler;
            Children.Add(_oneButton, 0, 0);

            _quarterButton = new TextRadioButton();
            _quarterButton.Clicked += QuarterButtonClickedHandler;
            Children.Add(_quarterButton, 1, 0);

            _halfButton = new TextRadioButton();
            _halfButton.Clicked += HalfButtonClickedHandler;
            Children.Add(_halfButton, 2, 0);

            _allButton = new TextRadioButton();
            _allButton.Clicked += AllButtonClickedHandler;
            Children.Add(_allButton, 3, 0);
        }

        private void AllButtonClickedHandler(object sender, EventArgs e)
        {
            ChangePixels(DmxPixels.PixelAll);
        }

        private void QuarterButtonClickedHandler(object sender, EventArgs e)
        {
            ChangePixels(DmxPixels.PixelQuarter);
        }

        private void HalfButtonClickedHandler(object sender, EventArgs e)
        {
            ChangePixels(DmxPixels.PixelHalf);
        }

        private void OneButtonClickedHandler(object sender, EventArgs e)
        {
            ChangePixels(DmxPixels.PixelOne);
        }

        private void ChangePixels(DmxPixels newPixels)
        {
            // The old value is captured before the setter runs; the event fires even when the
            // already-selected button is clicked again.
            var oldPixels = Pixels;
            Pixels = newPixels;
            PixelsChanged?.Invoke(newPixels, oldPixels);
        }

        private void UpdateSelectedButton()
        {
            // A button shows as selected only while the control is active.
            _oneButton.IsSelected = Pixels == DmxPixels.PixelOne && _active;
            _quarterButton.IsSelected = Pixels == DmxPixels.PixelQuarter && _active;
            _halfButton.IsSelected = Pixels == DmxPixels.PixelHalf && _active;
            _allButton.IsSelected = Pixels == DmxPixels.PixelAll && _active;
        }

        public void SetPixelCounts(int quarter, int half, int all)
        {
            if (_pixelCountQuarter == quarter && _pixelCountHalf == half && _pixelCountAll == all)
            {
                return;
            }
            // The one-pixel button always reads 1, and the others show the raw counts.
            _oneButton.Text = "1";
            _pixelCountQuarter = quarter;
            _quarterButton.Text = quarter.ToString();
            _pixelCountHalf = half;
            _halfButton.Text = half.ToString();
            _pixelCountAll = all;
            _allButton.Text = all.ToString();
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            // Clears columns and children so the buttons are re-added left to right without gaps;
            // the one-pixel button takes the grid's default first cell.
            ColumnDefinitions.Clear();
            Children.Clear();
            Children.Add(_oneButton);

            var j = 1;
            // A single-pixel device keeps only the one-pixel button.
            if (_pixelCountAll == 1)
            {
                return;
            }

            // Quarter is shown when its count is above 1, and half only alongside it and when
            // above it; all always takes the next column. Example: counts 0, 0, 8 put 1 and 8 in
            // columns 0 and 1, and 4, 8, 16 fill columns 0 to 3.
            if (_pixelCountQuarter > 1)
            {
                Children.Add(_quarterButton, j++, 0);
                if (_pixelCountHalf > _pixelCountQuarter)
                {
                    Children.Add(_halfButton, j++, 0);
                }
            }
            Children.Add(_allButton, j, 0);
        }
    }
}
