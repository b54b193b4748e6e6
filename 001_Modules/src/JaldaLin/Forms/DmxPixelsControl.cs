/*
 * Shows a row of radio-style buttons for picking how many DMX pixels to use: one, a quarter, half
 * or all. A click goes through ChangePixels, which stores the value, refreshes the highlight and
 * raises PixelsChanged. SetPixelCounts writes the counts into the button texts and rebuilds the
 * row, dropping buttons that would add nothing. Setting Pixels from outside only refreshes the
 * highlight and raises no event.
 */
using System;
using Selmerel;
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxPixelsControl : Grid
    {
        /// <summary>
        /// Raised only from button clicks, with the new value first and the previous value second.
        /// It fires even when the clicked value equals the current one.
        /// </summary>
        public event Action<DmxPixels, DmxPixels> PixelsChanged;
        /// <summary>
        /// Cached counts that let SetPixelCounts skip an unchanged rebuild. They start at zero, so
        /// a first call of (0, 0, 0) returns early and leaves every button without text.
        /// </summary>
        private int _pixelCountQuarter;
        private int _pixelCountHalf;
        private int _pixelCountAll;
        /// <summary>
        /// Starts as Unknown, so no button is highlighted until a value is set.
        /// </summary>
        private DmxPixels _pixels = DmxPixels.Unknown;
        private bool _active = true;
        private readonly TextRadioButton _oneButton;
        private readonly TextRadioButton _quarterButton;
        private readonly TextRadioButton _halfButton;
        private readonly TextRadioButton _allButton;

        public DmxPixels Pixels
        {
            get => _pixels;
            set
            {
                _pixels = value;  
                UpdateSelectedButton();
            }
        }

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
        /// All four buttons start in columns 0–3 with no text. SetPixelCounts later labels them and
        /// may rearrange them.
        /// </summary>
        public DmxPixelsControl()
        {
            HeightRequest = SelmerelSizes.StandardHeight;

            _oneButton = new TextRadioButton { AutomationId = "dmx_pixels_one" };
            _oneButton.Clicked += OneButtonClickedHandler;
            Children.Add(_oneButton, 0, 0);
            
            _quarterButton = new TextRadioButton { AutomationId = "dmx_pixels_quarter" };
            _quarterButton.Clicked += QuarterButtonClickedHandler;
            Children.Add(_quarterButton, 1, 0);

            _halfButton = new TextRadioButton { AutomationId = "dmx_pixels_half" };
            _halfButton.Clicked += HalfButtonClickedHandler;
            Children.Add(_halfButton, 2, 0);

            _allButton = new TextRadioButton { AutomationId = "dmx_pixels_all" };
            _allButton.Clicked += AllButtonClickedHandler;
            Children.Add(_allButton, 3, 0);
        }

        private void AllButtonClickedHandler(object sender, EventArgs e)
        {
            ChangePixels(DmxPixels.All);
        }

        private void QuarterButtonClickedHandler(object sender, EventArgs e)
        {
            ChangePixels(DmxPixels.Quarter);
        }

        private void HalfButtonClickedHandler(object sender, EventArgs e)
        {
            ChangePixels(DmxPixels.Half);
        }

        private void OneButtonClickedHandler(object sender, EventArgs e)
        {
            ChangePixels(DmxPixels.One);
        }

        private void ChangePixels(DmxPixels newPixels)
        {
            // The old value is read before the setter overwrites it, so handlers receive both
            // values.
            var oldPixels = Pixels;   
            Pixels = newPixels;
            PixelsChanged?.Invoke(newPixels, oldPixels);
        }

        private void UpdateSelectedButton()
        {
            // A button is highlighted only when its value matches and the control is active, so an
            // inactive control shows nothing selected.
            _oneButton.IsSelected = Pixels == DmxPixels.One && _active;
            _quarterButton.IsSelected = Pixels == DmxPixels.Quarter && _active;
            _halfButton.IsSelected = Pixels == DmxPixels.Half && _active;
            _allButton.IsSelected = Pixels == DmxPixels.All && _active;
        }

        public void SetPixelCounts(int quarter, int half, int all)
        {
            if (_pixelCountQuarter == quarter && _pixelCountHalf == half && _pixelCountAll == all)
            {
                return; // No change ignoring string value (may change).
            }
            
            // The One label is fixed; it is set here so it appears together with the first real
            // counts.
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
            // Clearing the column definitions lets the Grid size columns from the indices passed
            // to Children.Add. Example: counts 2/4/8 give One|2|4|8, counts 1/2/4 give One|4,
            // counts 2/2/4 give One|2|4, and an all-count of 1 gives only One.
            ColumnDefinitions.Clear();
            Children.Clear();
            
            // Always add One, as it looks better ("7" vs "1|7").
            Children.Add(_oneButton, 0, 0);

            int column = 1;

            // The row is left holding just the One button, so the All button, which would
            // duplicate it, is not added.
            if (_pixelCountAll == 1)
            {
                //Only one Pixel in total for this table
                return;
            }

            if (_pixelCountQuarter > 1)
            {
                Children.Add(_quarterButton, column++, 0);
                // Half is considered only when quarter is shown, and it is added only if it
                // exceeds the quarter count.
                if (_pixelCountHalf > _pixelCountQuarter)
                {
                    Children.Add(_halfButton, column++, 0);
                }
            }
            
            // The All button always ends the row whenever the total is more than one.
            Children.Add(_allButton, column++, 0);
        }
    }
}
