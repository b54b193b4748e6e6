using JaldaLin;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    public class ControlsW3Tests
    {
        private static SKColor Pixel(SKCanvasView view, int x, int y)
        {
            using (var bitmap = SKBitmap.FromImage(view.LastImage))
                return bitmap.GetPixel(x, y);
        }

        [Fact]
        public void TargetIcon_DrawsTitleBoxAndSelectionBorder()
        {
            var target = new Target { Name = "Stage", Type = TargetTypes.Set, SetSize = 2 };
            var icon = new SkiaTargetIcon { BorderSize = 4, WithTitle = true, TitleText = target.Name, IsFillFrame = true };
            icon.SetTarget(target);
            icon.Layout(new Rect(0, 0, 80, 80));
            Assert.NotEqual(SKColors.Transparent, Pixel(icon, 40, 76 - (int)icon.TitleBoxSize / 2));
            Assert.Equal(SelmerelColors.DarkGrayColor.ToSKColor(), Pixel(icon, 1, 40));

            icon.IsSelected = true;
            Assert.Equal(SelmerelColors.AccentColor.ToSKColor(), Pixel(icon, 1, 40));
            Assert.Equal("target_set_size_2.png", SkiaTargetIcon.GetTargetImageName(target));
        }

        [Fact]
        public void EffectIcon_PaintsItsEffectColour()
        {
            var icon = new EffectIconView(0);
            var skia = (SkiaEffectIcon)icon.Children[0];
            skia.Layout(new Rect(0, 0, 60, 60));
            Assert.Equal(Colors.Red.ToSKColor(), Pixel(skia, 30, 30));
        }
    }
}
