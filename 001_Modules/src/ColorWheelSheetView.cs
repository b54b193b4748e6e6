/*
 * Builds a color-picking panel from a hue/saturation wheel, six preset buttons and a text readout
 * of the current red, green and blue components, and routes each pick into a shared color
 * selector. Presets copy their color straight into the selected color, while wheel picks are
 * converted to HSV and written through a common path; after a write the picks refresh the display
 * through UpdateCurrentColor, so the wheel pointer and the readout follow the selector. The grid's
 * rows, columns and children are not set up in the constructor but when a size change reaches the
 * mixin and OnSizeAllocatedMixin picks a landscape or portrait arrangement. The wheel view holds
 * this sheet and calls its public update and scroll methods while handling touches.
 */
using Selmerel.Core;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ColorWheelSheet : Grid, IColorSelectorSheet, ISizeAllocatedMixinClient
    {
        /// <summary>
        /// Provides the color that is edited in place; CanUpdateColor gates each write from this
        /// sheet and UpdateColor follows it.
        /// </summary>
        readonly IColorSelector _colorSelector;
        /// <summary>
        /// Six presets in fixed order; the landscape layout indexes them as 0 to 5, three per side.
        /// </summary>
        readonly List<ColorItem> _items;

        readonly ColorWheelView _colorWheel;
        readonly RgbValuesView _rgbValues;
        readonly SizeAllocatedMixin _sizer;

        /// <summary>
        /// Pairs a preset swatch button with its caption; the button's Clicked handler passes the
        /// captured preset color to the callback.
        /// </summary>
        class ColorItem
        {
            public readonly RoundButton Button;
            public readonly SelmerelMicroLabel Label;

            public ColorItem(TrueColor color, string text, Action<TrueColor> callback)
            {
                Button = new RoundButton { Color = color };
                Button.Clicked += delegate
                {
                    callback(color);
                };

                Label = new SelmerelMicroLabel
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Text = text,
                };
            }

        }

        public ColorWheelSheet(IColorSelector colorSelector)
        {
            // The sheet is handed to the mixin as its client; nothing is placed in the grid here,
            // since that happens in Render.
            _sizer = new(this, 300);

            _colorSelector = colorSelector;
            RowSpacing = SelmerelSizes.Spacing;
            Padding = SelmerelSizes.Spacing;            

            // Black plus five color-temperature presets, all routed through
            // UpdateColorFromTemperatureButton.
            _items = new List<ColorItem>
            {
                new ColorItem(TrueColorFactory.BLACK, Localization.Current.color_black, UpdateColorFromTemperatureButton),
                new ColorItem(TrueColorFactory.COLOR2700K, "2700K", UpdateColorFromTemperatureButton),
                new ColorItem(TrueColorFactory.COLOR3200K, "3200K", UpdateColorFromTemperatureButton),
                new ColorItem(TrueColorFactory.COLOR4000K, "4000K", UpdateColorFromTemperatureButton),
                new ColorItem(TrueColorFactory.COLOR5500K, "5500K", UpdateColorFromTemperatureButton),
                new ColorItem(TrueColorFactory.COLOR6500K, "6500K", UpdateColorFromTemperatureButton),
            };
            // The wheel receives this sheet so its touch handling can call back into the update
            // methods, WheelPressedOutside and SetEditorScrollEnabled.
            _colorWheel = new ColorWheelView(this)
            {
                Margin = SelmerelSizes.StandardSpacing
            };

            _rgbValues = new RgbValuesView();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Each size change is forwarded to the mixin, which decides when OnSizeAllocatedMixin
            // runs.
            _sizer.OnSizeAllocated();
        }

        /// <summary>
        /// Pushes the selector's current color to both the wheel pointer and the readout; any
        /// exception is swallowed, leaving whatever the two views showed before.
        /// </summary>
        public void UpdateCurrentColor()
        {
            try
            {
                var color = _colorSelector.SelectedTrueColor;

                _colorWheel.UpdatePointerFromHolder(color);

                _rgbValues.UpdateFromColor(color);
            }
            catch
            {
            }
        }

        void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
        {
            // A 600 by 400 area gives 1.5 and is laid out as landscape, while 480 by 400 gives
            // exactly 1.2 and stays portrait.
            var landscape = width / height > 1.2;
            Render(landscape);
            UpdateCurrentColor();
        }

        void Render(bool landscape)
        {
            // Definitions are emptied first so switching orientation does not pile new rows and
            // columns onto the previous layout.
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();

            if (landscape)
            {
                RenderLandscape();
                return;
            }

            RenderPortrait();
        }

        void RenderLandscape()
        {
            ColumnSpacing = SelmerelSizes.Spacing * 2;

            // Seven mirrored columns: edge gutter, labels, buttons, the star-sized wheel column,
            // buttons, labels, edge gutter, so captions sit on the outer side of each button
            // column.
            ColumnDefinitions.Add(new ColumnDefinition { Width = SelmerelSizes.StandardHeight });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = SelmerelSizes.StandardHeight });

            // Three equal rows share the parent's height less one standard height; a parent 630
            // tall with a standard height of 30 gives rows of 200.
            var height = (Parent as VisualElement).Height - SelmerelSizes.StandardHeight;
            var rowHeight = height / 3;
            RowDefinitions.Add(new RowDefinition { Height = rowHeight });
            RowDefinitions.Add(new RowDefinition { Height = rowHeight });
            RowDefinitions.Add(new RowDefinition { Height = rowHeight });

            // The readout takes the bottom row of the wheel column and is added before the wheel,
            // which spans all three rows there and is drawn over it.
            this.Children_Add(_rgbValues, 3, 2);

            this.Children_Add(_colorWheel, 3, 0);
            SetRowSpan(_colorWheel, 3);
            SetColumnSpan(_colorWheel, 1);

            // Items 0 to 2 fill the left button and label columns top to bottom and items 3 to 5
            // the right ones, so each row holds one preset per side.
            for (int i = 0; i < 3; i++)
            {
                var item = _items[i];
                this.Children_Add(item.Button, 2, i);
                this.Children_Add(item.Label, 1, i);

                item = _items[i + 3];
                this.Children_Add(item.Button, 4, i);
                this.Children_Add(item.Label, 5, i);
            }
        }

        void RenderPortrait()
        {
            ColumnSpacing = 0;

            // The wheel row gets the parent's height minus the button row, the label row and one
            // spacing; a 700 parent with 30 standard height and 10 spacing gives 630.
            var height = (Parent as VisualElement).Height - SelmerelSizes.StandardHeight * 2 - SelmerelSizes.Spacing;
            RowDefinitions.Add(new RowDefinition { Height = height });
            RowDefinitions.Add(new RowDefinition { Height = SelmerelSizes.StandardHeight });
            RowDefinitions.Add(new RowDefinition { Height = SelmerelSizes.StandardHeight });

            // One equal star column per preset; the readout and the wheel both span all of them in
            // row 0, the wheel added later and so drawn on top.
            var columnCount = _items.Count;
            for (int i = 0; i < columnCount; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            this.Children_Add(_rgbValues, 0, 0);
            SetColumnSpan(_rgbValues, columnCount);

            this.Children_Add(_colorWheel, 0, 0);
            SetColumnSpan(_colorWheel, columnCount);
            SetRowSpan(_colorWheel, 1);

            // Buttons go in row 1 and their captions in row 2, one column per preset in list
            // order.
            for (int i = 0; i < columnCount; i++)
            {
                var item = _items[i];
                this.Children_Add(item.Button, 0, 0);
                SetColumn(item.Button, i);
                SetRow(item.Button, 1);

                this.Children_Add(item.Label, 0, 0);
                SetColumn(item.Label, i);
                SetRow(item.Label, 2);
            }
        }

        // Implementing IColorSelectorSheet

        public void SetEditorScrollEnabled(bool enabled)
        {
            // Called by the wheel view to stop the editor scrolling while a touch is on the wheel
            // and to restore it afterwards.
            _colorSelector.Editor.SetScrollable(enabled);
        }

        /// <summary>
        /// If the selector refuses the update the method returns before any refresh; otherwise the
        /// preset is copied into the existing selected color, the selector is told, and pointer and
        /// readout follow.
        /// </summary>
        void UpdateColorFromTemperatureButton(TrueColor color)
        {
            if (!_colorSelector.CanUpdateColor())
                return;

            _colorSelector.SelectedTrueColor.SetFromTrueColor(color);
            _colorSelector.UpdateColor();
            UpdateCurrentColor();
        }

        /// <summary>
        /// Sector picks are turned into HSV and share the pointer path; the refresh runs even when
        /// the selector refuses the write, resyncing the display to the unchanged color.
        /// </summary>
        public void UpdateColorFromWheelSector(TrueColor color)
        {
            float[] hsv = color.GetHSV();
            UpdateColorFromHSV(hsv);
            UpdateCurrentColor();
        }

        public void UpdateColorFromMovingPointer(float[] hsv)
        {
            UpdateColorFromHSV(hsv);
            UpdateCurrentColor();
        }

        /// <summary>
        /// Common write path for wheel picks: HSI_IsValid is cleared before the HSV values are
        /// stored, then UpdateColor notifies the selector, and the display refresh is left to the
        /// callers.
        /// </summary>
        void UpdateColorFromHSV(float[] hsv)
        {
            if (!_colorSelector.CanUpdateColor())
                return;

            _colorSelector.SelectedTrueColor.HSI_IsValid = false;
            _colorSelector.SelectedTrueColor.SetHSV(hsv);
            _colorSelector.UpdateColor();
        }

        /// <summary>
        /// Reached when a press lands beyond the wheel's outer ring in its lower-left quarter.
        /// </summary>
        public void WheelPressedOutside()
        {
            _rgbValues.SwitchMode();
        }

        /// <summary>
        /// Monospaced three-line readout of the color's components in a switchable format, blank
        /// when the mode is None or no color is set.
        /// </summary>
        class RgbValuesView : SelmerelLabel
        {
            enum Modes
            {
                None,
                Byte,
                Percent,
                PercentFloat
            }

            /// <summary>
            /// Static, so the chosen mode is shared by every readout instance and carries over to
            /// sheets created later.
            /// </summary>
            static Modes _mode = Modes.None;
            float[] _rgb;
            const string SEPARATOR = "\n";

            public RgbValuesView()
            {
                HeightRequest = SelmerelSizes.StandardHeight * 2;
                VerticalTextAlignment = TextAlignment.End;
                FontFamily = "Courier";
            }

            /// <summary>
            /// Presses cycle None, Byte, PercentFloat and back to None; Percent, if current, moves
            /// to PercentFloat, and any other value breaks into an attached debugger without
            /// changing the mode.
            /// </summary>
            public void SwitchMode()
            {
                switch (_mode)
                {
                    case Modes.None:                    
                        _mode = Modes.Byte;
                        break;
                    case Modes.Byte:                    
                        _mode = Modes.PercentFloat;
                        break;
                    case Modes.Percent:
                        _mode = Modes.PercentFloat;
                        break;
                    case Modes.PercentFloat:
                        _mode = Modes.None;
                        break;
                    default:
                        System.Diagnostics.Debugger.Break();
                        break;
                }
                Update();
            }

            public void UpdateFromColor(TrueColor color)
            {
                // A null color clears the stored components, which makes Update blank the text.
                _rgb = color?.GetRGB();
                Update();
            }

            void Update()
            {
                if (_rgb == null || _mode == Modes.None)
                {
                    Text = "";
                    return;
                }
                if (_mode == Modes.Byte)
                {
                    // Components in 0..1 scale to 0..255 with Math.Round's round-half-to-even
                    // default: 0.5 gives 127.5, rounded to 128 and shown right-aligned in four
                    // characters as "R 128".
                    var r = (byte)Math.Round(_rgb[0] * 255);
                    var g = (byte)Math.Round(_rgb[1] * 255);
                    var b = (byte)Math.Round(_rgb[2] * 255);
                    Text = $"R{r,4}{SEPARATOR}G{g,4}{SEPARATOR}B{b,4}";
                    return;
                }
                else if (_mode == Modes.Percent)
                {
                    // Whole percent: 0.254 gives 25.4, rounded to 25 and shown as "R  25%".
                    var r = (byte)Math.Round(_rgb[0] * 100);
                    var g = (byte)Math.Round(_rgb[1] * 100);
                    var b = (byte)Math.Round(_rgb[2] * 100);
                    Text = $"R{r,4}%{SEPARATOR}G{g,4}%{SEPARATOR}B{b,4}%";
                    return;
                }
                else if (_mode == Modes.PercentFloat)
                {
                    // One decimal in six characters using the current culture's number format:
                    // 0.123 gives 12.3, shown as "R  12.3%".
                    double r = _rgb[0] * 100;
                    double g = _rgb[1] * 100;
                    double b = _rgb[2] * 100;

                    Text = $"R{r,6:N1}%{SEPARATOR}G{g,6:N1}%{SEPARATOR}B{b,6:N1}%";
                    return;
                }

                // Reached only when the mode matches none of the branches above, leaving the text
                // as it was.
                System.Diagnostics.Debugger.Break();
            }
        }

    }
}
