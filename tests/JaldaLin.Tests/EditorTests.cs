using System.Linq;
using JaldaLin;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // the sheets' labels read the static current language
    [Collection("Localization")]
    public class EditorTests
    {
        // sizes and fonts of the views read the preferences; the views log
        public EditorTests()
        {
            Localization.Init("en", "en");
            if (SelmerelContainer.Current == null)
                SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>().BuildServiceProvider());
        }

        // what a colour sheet edits: the selected colour, and how often it was told the colour changed
        private class Selector : IColorSelector
        {
            public int Updates;
            public IEditor Editor => null;
            public TrueColor SelectedTrueColor { get; } = new TrueColor(unchecked((int)0xFFFFFFFF));
            public IColor SelectedColor { get; set; }
            public bool CanUpdateColor() => true;
            public void UpdateColor() => Updates++;
            public void SelectColor(IColor color) { }
        }

        // a finger moves a slider of the sheet
        private static void Slide(GradientSlider slider, double value) =>
            ((Slider)slider.Children.OfType<CustomSlider>().Single()).Value = value;

        [Fact]
        public void HsiSheet_SlidersMovedByTheUserSetTheEditedColour()
        {
            var selector = new Selector();
            var sheet = new ColorHSISheet(selector);
            var sliders = sheet.Find<GradientSlider>().ToArray(); // hue, saturation, brightness

            Slide(sliders[1], 100);
            Slide(sliders[2], 100);
            Slide(sliders[0], 240);

            var rgb = selector.SelectedTrueColor.GetRGBInt();
            Assert.True((rgb & 0xFF) > 200 && ((rgb >> 8) & 0xFF) < 60 && ((rgb >> 16) & 0xFF) < 60, rgb.ToString("X6"));
            Assert.Equal((240, 1f), (selector.SelectedTrueColor.HSI_HUE, selector.SelectedTrueColor.HSI_Saturation));
            Assert.True(selector.Updates > 0);
        }

        [Fact]
        public void TrueColor_CiePointKeepsLightnessAndColourConvertsBothWays()
        {
            var color = new TrueColor(unchecked((int)0xFFFF0000));
            Color shown = color;
            Assert.Equal((1.0, 0.0, 0.0), (shown.R, shown.G, shown.B));
            Assert.Equal(0xFF0000, ((TrueColor)Color.FromRgb(255, 0, 0)).GetRGBInt() & 0xFFFFFF);

            color.SetCIE(0.3127f, 0.3290f, 0.5f);
            var dimmed = color.GetRGBInt();
            color.SetCIE(0.3127f, 0.3290f);
            Assert.Equal(dimmed, color.GetRGBInt());
        }

        [Fact]
        public void FlashButton_FlashesWhileHeld()
        {
            var button = new BrightnessFlashButton();
            var touched = new System.Collections.Generic.List<bool>();
            button.Touched += touched.Add;
            foreach (var type in new[] { TouchActionType.Pressed, TouchActionType.Released })
                foreach (var touch in button.Effects.OfType<TouchEffect>())
                    touch.OnTouchAction(button, new TouchActionEventArgs(1, type, Point.Zero, Point.Zero, Point.Zero));
            Assert.Equal(new[] { true, false }, touched);
        }

        [Fact]
        public void LayerParam_EditorNamesAddressTheLayersValues()
        {
            var layer = new Layer();
            layer.SetValue(LayerParam.Repetitions, 5);
            layer.SetValue(LayerParam.Speed16Bit, 7);
            layer.SetValue(LayerParam.None, 9);
            Assert.Equal((5, 7, 0), (layer.Repeat, layer.Speed, layer.GetValue(LayerParam.None)));
        }
    }
}
