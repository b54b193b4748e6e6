/*
 * Shows a color wheel, six preset swatches (black and five color temperatures) and an RGB readout,
 * and writes chosen colors into the selector's SelectedTrueColor. On each size allocation it
 * rebuilds its grid in a landscape or portrait arrangement. Each color write is gated by the
 * selector's CanUpdateColor and committed with UpdateColor. Every layout pass refreshes the wheel
 * pointer and the readout from the selector's current color.
 */
using System;
using System.Collections.Generic;
using JaldaLin.Elements.Editor.Location;
using Xamarin.Forms;

namespace JaldaLin
{
  public class ColorWheelSheet : Grid, IColorSelectorSheet, ISizeAllocatedMixinClient
  {
    class ColorItem
    {
      public readonly RoundButton Button;
      public readonly SelmerelLabel Label;

      public ColorItem(TrueColor color, string text, Action<TrueColor> callback)
      {
        Button = new RoundButton
        {
          Color = color,
        };
        Button.Clicked += (a, b) => callback(color);
        Label = new SelmerelLabel
        {
          VerticalTextAlignment = TextAlignment.Center,
          HorizontalTextAlignment = TextAlignment.Center,
          TextColor = App.Colors.TextColor,
          Text = text,
          FontSize = App.Sizes.Micro,
        };
      }
    }

    readonly IColorSelector _colorSelector;
    readonly List<ColorItem> _items;
    readonly ColorWheelView _colorWheel;
    readonly RgbValuesView _rgbValues;
    readonly SizeAllocatedMixin _sizer;

    public ColorWheelSheet(IColorSelector colorSelector)
    {
      // The preset order matters: in landscape the first three go in the left columns and the last
      // three in the right columns.
      _sizer = new SizeAllocatedMixin(this, 80);

      _colorSelector = colorSelector;

      RowSpacing = App.Sizes.Spacing;
      Padding = App.Sizes.Spacing;

      _items = new List<ColorItem>
      {
        new ColorItem(TrueColorFactory.BLACK, Localization.Current.color_black, UpdateColorFromTemperatureButton),
        new ColorItem(TrueColorFactory.COLOR2700K, "2700K", UpdateColorFromTemperatureButton),
        new ColorItem(TrueColorFactory.COLOR3200K, "3200K", UpdateColorFromTemperatureButton),
        new ColorItem(TrueColorFactory.COLOR4000K, "4000K", UpdateColorFromTemperatureButton),
        new ColorItem(TrueColorFactory.COLOR5500K, "5500K", UpdateColorFromTemperatureButton),
        new ColorItem(TrueColorFactory.COLOR6500K, "6500K", UpdateColorFromTemperatureButton),
      };

      _colorWheel = new ColorWheelView(this)
      {
        Padding = App.Sizes.Small,
      };

      _rgbValues = new RgbValuesView();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
      base.OnSizeAllocated(width, height);
      _sizer.OnSizeAllocated();
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      base.LayoutChildren(x, y, width, height);
      // Refreshing on every layout keeps the pointer placed against the wheel's newly allocated
      // size.
      UpdateCurrentColor();
    }

    public void UpdateCurrentColor()
    {
      // Any exception while drawing the pointer or the readout is swallowed, so a refresh never
      // interrupts layout.
      try
      {

        var trueColor = _colorSelector.SelectedTrueColor;
        _colorWheel.UpdatePointerFromHolder(trueColor);
        _rgbValues.UpdateFromColor(trueColor);
      }
      catch
      {
        // ignored
      }
    }

    void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
    {
      // Landscape only when width exceeds 1.2 times the height: 600×400 (1.5) is landscape, while
      // 480×400 (exactly 1.2) is portrait.
      var landscape = width / height > 1.2;
      Render(landscape);
    }

    void Render(bool landscape)
    {
      // Only the definitions are cleared; the same child views are re-added with new grid
      // positions.
      RowDefinitions.Clear();
      ColumnDefinitions.Clear();

      if (landscape)
        RenderLandscape();
      else
        RenderPortrait();
    }

    void RenderLandscape()
    {
      ColumnSpacing = App.Sizes.Spacing*2;
      ColumnDefinitions.Add(new ColumnDefinition {Width = App.Sizes.StandardHeight});
      ColumnDefinitions.Add(new ColumnDefinition{Width = GridLength.Auto});
      ColumnDefinitions.Add(new ColumnDefinition{Width = GridLength.Auto});
      ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});
      ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
      ColumnDefinitions.Add(new ColumnDefinition{Width = GridLength.Auto});
      ColumnDefinitions.Add(new ColumnDefinition {Width = App.Sizes.StandardHeight});

      RowDefinitions.Add(new RowDefinition {Height = GridLength.Star});
      RowDefinitions.Add(new RowDefinition {Height = GridLength.Star});
      RowDefinitions.Add(new RowDefinition {Height = GridLength.Star});

      // The readout sits in the wheel's column, bottom row, on top of the wheel, and is
      // bottom-aligned there.
      Children.Add(_rgbValues, 3, 2);

      Children.Add(_colorWheel, 3, 0);
      SetRowSpan(_colorWheel, 3);
      SetColumnSpan(_colorWheel, 1);
      for (int i = 0; i < 3; i++)
      {
        var item = _items[i];
        Children.Add(item.Button, 2, i);
        Children.Add(item.Label, 1, i);

        // Requires six items: row i shows item i on the left and item i + 3 on the right, with
        // labels on the outer side of each button.
        item = _items[i + 3];

        Children.Add(item.Button, 4, i);
        Children.Add(item.Label, 5, i);
      }
    }

    void RenderPortrait()
    {
      ColumnSpacing = 0;
      RowDefinitions.Add(new RowDefinition {Height = GridLength.Star});
      RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
      RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

      // The readout and the wheel share the single star row; the swatches and their labels take
      // the two auto rows below.
      Children.Add(_rgbValues, 0, 0);
      SetColumnSpan(_rgbValues, 6);

      Children.Add(_colorWheel, 0, 0);
      SetColumnSpan(_colorWheel, 6);
      SetRowSpan(_colorWheel, 1);

      for (int i = 0; i < 6; i++)
      {
        ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});
        var item = _items[i];

        Children.Add(item.Button, i, 1);
        Children.Add(item.Label, i, 2);
      }
    }

    public void SetEditorScrollEnabled(bool enabled)
    {
      _colorSelector.Editor.ScrollEnabled = enabled;
    }

    void UpdateColorFromTemperatureButton(TrueColor color)
    {
      if (!_colorSelector.CanUpdateColor())
        return;

      // Copies the preset into the selected color in place, then commits it and moves the pointer
      // to match.
      _colorSelector.SelectedTrueColor.SetFromTrueColor(color);
      _colorSelector.UpdateColor();
      UpdateCurrentColor();
    }


    public void UpdateColorFromWheelSector(TrueColor color)
    {
      var hsv = color.GetHSV();
      UpdateColorFromHSV(hsv);
      UpdateCurrentColor();
    }

    /// <summary>
    /// Refreshes only the readout, whereas the sector path also repositions the pointer through
    /// UpdateCurrentColor.
    /// </summary>
    public void UpdateColorFromMovingPointer(float[] hsv)
    {
      UpdateColorFromHSV(hsv);
      _rgbValues.UpdateFromColor(_colorSelector.SelectedTrueColor);
    }

    void UpdateColorFromHSV(float[] hsv)
    {
      if (!_colorSelector.CanUpdateColor())
        return;

      // The HSI validity flag is cleared before the HSV values are written.
      _colorSelector.SelectedTrueColor.HSI_IsValid = false;
      _colorSelector.SelectedTrueColor.SetHSV(hsv);
      _colorSelector.UpdateColor();
    }

    public void WheelPressedOutside()
    {
      _rgbValues.SwitchMode();
    }

    class RgbValuesView : SelmerelLabel
    {
      enum Modes
      {
        None,
        Byte,
        Percent,
        PercentFloat,
      }

      /// <summary>
      /// Static, so the chosen readout mode is shared by all instances and is kept when ShowSheet
      /// creates a new wheel sheet.
      /// </summary>
      static Modes _mode;
      float[] _rgb;

      const string SEPARATOR = "\n";

      static RgbValuesView()
      {
        _mode = Modes.None;
      }

      public RgbValuesView()
      {
        HeightRequest = App.Sizes.StandardHeight * 2;
        VerticalOptions = LayoutOptions.End;
        TextColor = Color.White;
        VerticalTextAlignment = TextAlignment.End;
        FontFamily = "Courier";
      }

      public void SwitchMode()
      {
        // Cycle is None → Byte → PercentFloat → None; Percent also leads to PercentFloat.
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
          // Channels are 0–1 floats scaled to 0–255; 0.5 gives 127.5, which Math.Round's default
          // to-even rounding turns into 128.
          var r = (byte) Math.Round(_rgb[0] * 255);
          var g = (byte) Math.Round(_rgb[1] * 255);
          var b = (byte) Math.Round(_rgb[2] * 255);
          // The width-4 fields right-align the values, and the Courier font set in the constructor
          // lines up the three rows.
          Text = $"R{r,4}{SEPARATOR}G{g,4}{SEPARATOR}B{b,4}";
        }
        else if (_mode == Modes.Percent)
        {
          byte r = (byte) Math.Round(_rgb[0] * 100);
          byte g = (byte) Math.Round(_rgb[1] * 100);
          byte b = (byte) Math.Round(_rgb[2] * 100);
          Text = $"R{r,4}%{SEPARATOR}G{g,4}%{SEPARATOR}B{b,4}%";
        }
        else if (_mode == Modes.PercentFloat)
        {
          var r = Math.Round(_rgb[0] * 100, 1);
          var g = Math.Round(_rgb[1] * 100, 1);
          var b = Math.Round(_rgb[2] * 100, 1);

          r = _rgb[0] * 100;
          g = _rgb[1] * 100;
          b = _rgb[2] * 100;

          // One decimal place in a width-6 field: 0.1234 is shown as "  12.3%".
          Text = $"R{r,6:N1}%{SEPARATOR}G{g,6:N1}%{SEPARATOR}B{b,6:N1}%";
        }
        else
        {
          System.Diagnostics.Debugger.Break();
        }
      }
    }

    double ISizeAllocatedMixinClient.Height => Height;
  }
}
