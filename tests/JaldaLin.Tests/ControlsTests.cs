using System.Collections.Generic;
using JaldaLin;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    public class ControlsTests
    {
        // the controls read their font sizes from the preferences
        public ControlsTests()
        {
            if (SelmerelContainer.Current == null)
                SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>().BuildServiceProvider());
        }

        [Fact]
        public void IntegerEntry_ParsesKeepsToRangeAndReportsOnce()
        {
            var entry = new SelmerelIntegerEntry(1, 512, 1, 10);
            var changes = new List<(int?, int?)>();
            entry.ValueChanged += (o, n) => changes.Add((o, n));

            entry.Focus();
            entry.Text = "700";
            entry.SendCompleted();
            entry.Unfocus();

            Assert.Equal(512, entry.Value);
            Assert.Equal("512", entry.Text);
            Assert.Equal(new[] { ((int?)10, (int?)512) }, changes);
        }

        [Fact]
        public void IntegerEntry_RejectsTextAndKeepsValue()
        {
            var entry = new SelmerelIntegerEntry(0, 100, 0, 5) { ReplaceEmptyValue = true };
            entry.Focus();
            entry.Text = "abc";
            entry.Unfocus();
            entry.Focus();
            entry.Text = "";
            entry.Unfocus();
            Assert.Equal(5, entry.Value);
            Assert.Equal("5", entry.Text);
        }

        [Fact]
        public void RadioGroup_KeepsOneButtonSelected()
        {
            var a = new TextRadioButton { Text = "A" };
            var b = new TextRadioButton { Text = "B" };
            var group = new RadioGroup<int, TextRadioButton> { Buttons = new Dictionary<int, TextRadioButton> { { 1, a }, { 2, b } } };
            group.Value = 1;
            int reported = 0;
            group.ValueChanged += (s, e) => reported = e.NewValue;

            b.SendClicked();

            Assert.Equal(2, group.Value);
            Assert.Equal(2, reported);
            Assert.False(a.IsSelected);
            Assert.True(b.IsSelected);
        }

        [Fact]
        public void ComboBox_SelectsKnownItemElseFirst()
        {
            var combo = new TextComboBox<int> { Data = new Dictionary<int, string> { { 1, "One" }, { 2, "Two" } } };
            combo.Value = 2;
            Assert.Equal(2, combo.Value);
            combo.Value = 7;
            Assert.Equal(1, combo.Value);
        }

        [Fact]
        public void TouchEffect_ShortTouchClicksAndMovedTouchDoesNot()
        {
            var effect = new TouchEffect { TapDistance = 10 };
            int clicks = 0;
            effect.Clicked += () => clicks++;

            effect.OnTouchAction(null, new TouchActionEventArgs(1, TouchActionType.Pressed, new Point(5, 5), Point.Zero, Point.Zero));
            effect.OnTouchAction(null, new TouchActionEventArgs(1, TouchActionType.Released, new Point(7, 5), new Point(-2, 0), Point.Zero));
            effect.OnTouchAction(null, new TouchActionEventArgs(1, TouchActionType.Pressed, new Point(5, 5), Point.Zero, Point.Zero));
            effect.OnTouchAction(null, new TouchActionEventArgs(1, TouchActionType.Released, new Point(60, 5), new Point(-55, 0), Point.Zero));

            Assert.Equal(1, clicks);
        }

        [Fact]
        public void CustomSlider_ReportsUserMovesOnlyAndCanCancel()
        {
            var slider = new CustomSlider { Maximum = 255 };
            var reported = new List<double>();
            slider.ValueChanged += (s, v) => reported.Add(v);

            slider.Value = 100;
            ((Slider)slider).Value = 50;
            slider.ValueChanging += (s, e) => e.Cancel = true;
            ((Slider)slider).Value = 70;

            Assert.Equal(new[] { 50.0 }, reported);
            Assert.Equal(50, slider.Value);
        }
    }
}
