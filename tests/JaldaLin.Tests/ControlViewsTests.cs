using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using JaldaLin;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class ControlViewsTests
    {
        // the entries read their font sizes from the preferences
        public ControlViewsTests()
        {
            if (SelmerelContainer.Current == null)
                SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>().BuildServiceProvider());
        }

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

        [Fact]
        public void DmxAddressTumbler_PlusStepsByStepAndOffsetAndReportsOldAndNew()
        {
            var control = new DmxAddressNumericEntryControl { Value = 1, Step = 10, IncrementOffset = 2 };
            var steps = new List<string>();
            var changes = new List<(int?, int?)>();
            control.Incrementing += up => steps.Add("incrementing " + up);
            control.Incremented += up => steps.Add("incremented " + up);
            control.ValueChanged += (o, n) => changes.Add((o, n));

            control.Children.OfType<TextButton>().Last().SendClicked();

            Assert.Equal(13, control.Value);
            Assert.Equal(new[] { "incrementing True", "incremented True" }, steps);
            Assert.Equal(new[] { ((int?)1, (int?)13) }, changes);
        }

        [Fact]
        public void MaskedEntry_LaysTypedKeyIntoTheMask()
        {
            var entry = new MaskedSelmerelEntry { MaxInputLength = 8, Mask = "**** ****", UnMaskedCharacter = '*', InputPlaceholder = '.' };
            entry.SetInputValue("");
            Assert.Equal(".... ....", entry.Text);
            entry.Text = "123456";
            Assert.Equal("1234 56..", entry.Text);
            entry.Text = "1234 567890";
            Assert.Equal("12345678", entry.InputValue);
        }

        [Fact]
        public void LightFilter_TappedProductFiltersAndNoFilterClears()
        {
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            if (Localization.Current == null)
                Localization.Init("en", "en");
            var filter = new LightFilter();
            var controller = new LightFilterController(filter);
            var items = controller.Layout.Products.Items.ToList();
            var product = items.OfType<FilterTargetItem>().First();

            ((TapGestureRecognizer)product.GestureRecognizers[0]).SendTapped(product);
            Assert.Equal(new[] { product.Value }, filter.Products);
            Assert.True(product.Selected);
            Assert.False(items[0].Selected);

            ((ImageFilterItem)items[0]).TestClick();
            Assert.Empty(filter.Products);
            Assert.False(product.Selected);
        }
    }
}
