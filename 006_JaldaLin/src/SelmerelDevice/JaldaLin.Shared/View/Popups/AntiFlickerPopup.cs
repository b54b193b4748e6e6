/*
 * Edits PWM settings: a frame rate, a frequency and an optional high-speed flag. Choosing a frame
 * rate looks up a base frequency, fills the frequency scroller with values in 0.01 steps around it
 * and selects the middle one. Typing a custom frequency rebuilds that list around the typed value
 * and sets the frame rate to -1. Every change builds a new PwmData and passes it to Changed; the
 * high-speed switch appears only when the incoming data carries a value for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

namespace JaldaLin
{
    public class AntiFlickerPopup : SelmerelPopup
    {
        /// <summary>
        /// Keys are the frame rates the scroller offers; values are the base frequency used to fill
        /// the frequency list. Key -1 is selected when a custom frequency is typed.
        /// FpsChangedHandler needs the selected value to be a key.
        /// </summary>
        readonly Dictionary<float, float> _fpsMap = new Dictionary<float, float>
        {
            { -1 , 599.400f },
            { 23.976f, 1198.800f },
            { 24, 1200 },
            { 25, 1200 },
            { 29.97f, 1198.800f },
            { 30, 1200 },
            { 50, 1200 },
            { 59.94f, 1198.800f },
            { 60, 1200 },
            { 70, 1190 },
        };
        readonly FpsScroller _fps;
        readonly FreqScroller _freq;
        readonly SwitchWithLabel _highSpeed;

        public System.Action<PwmData> Changed { get; set; }

        public AntiFlickerPopup(PwmData data)
        {
            Title = Localization.Current.antiflicker_title;

            var grid = new Grid
            {
                Margin = new Thickness(0, -App.Sizes.Spacing),
                RowSpacing = App.Sizes.Spacing,
                ColumnSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = App.Sizes.StandardHeight },
                    new RowDefinition { Height = App.Sizes.StandardHeight },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = App.Sizes.StandardHeight },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }

            };

            var infoLabel = new SelmerelLabel
            {
                Text = Localization.Current.antiflicker_description,
                TextColor = Color.White,
                FontSize = App.Sizes.Micro,
                LineBreakMode = LineBreakMode.WordWrap,
            };

            var fpsLabel = new SelmerelLabel
            {
                Text = Localization.Current.general_fps,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = App.Sizes.Micro,
            };
            var freqLabel = new SelmerelLabel
            {
                Text = Localization.Current.general_hz,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = App.Sizes.Micro,
            };

            _fps = new FpsScroller
            {
                VerticalOptions = LayoutOptions.Center,
                Data = _fpsMap.Keys.ToArray(),
                VisibleItemsCount = 3
            };
            _fps.SelectedValue = data.Fps;
            _fps.SelectionChanged += FpsChangedHandler;


            _freq = new FreqScroller
            {
                IsEntryVisible = true,
                VerticalOptions = LayoutOptions.Center,
                EntryBackgroundColor = Color.FromUint(0xFF333333),
                VisibleItemsCount = 3
            };
            _freq.EntryFocused += EntryFocusedHandler;
            _freq.EntryUnfocused += EntryUnfocusedHandler;
            // The first list is built around the stored frequency with the upper limit 2410, then
            // that value is selected.
            _freq.SetFrequency(data.Freq, 2410f);
            _freq.SelectedValue = data.Freq;
            _freq.SelectionChanged += FreqChangedHandler;
            _freq.CustomValueSelected += FreqCustomValueSelectedHandler;

            grid.Children.Add(infoLabel);
            Grid.SetColumnSpan(infoLabel, 2);
            grid.Children.Add(fpsLabel, 0, 1);
            grid.Children.Add(freqLabel, 0, 2);
            grid.Children.Add(_fps, 1, 1);
            grid.Children.Add(_freq, 1, 2);

            // Null means there is no high-speed option: the switch is hidden and not wired, and
            // OnChanged passes that visibility as the first PwmData argument.
            var highSpeedEnabled = data.HighSpeed ?? false;
            _highSpeed = new SwitchWithLabel(Localization.Current.antiflicker_highspeed_pwm, highSpeedEnabled);
            _highSpeed.Label.FontSize = App.Sizes.Micro;
            _highSpeed.IsVisible = data.HighSpeed != null;
            if (data.HighSpeed != null)
            {
                _highSpeed.Label.TextColor = Color.White;
                _highSpeed.Switch.Toggled += HighSpeedToggledHandler;
                grid.Children.Add(_highSpeed, 0, 3);
                Grid.SetColumnSpan(_highSpeed, 2);
            }


            Content = grid;
            // OK only closes; changes have already been reported through Changed.
            AddButton(Localization.Current.general_ok, CloseHandler);
        }

        /// <summary>
        /// Entry focus changes are forwarded to the popup's keyboard hooks.
        /// </summary>
        private void EntryUnfocusedHandler()
        {
            OnKeyboardHide();
        }

        private void EntryFocusedHandler()
        {
            OnKeyboardShow();
        }

        void CloseHandler(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only the two scroller selection handlers are detached; the switch and custom-value
        /// handlers stay attached.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            _fps.SelectionChanged -= FpsChangedHandler;
            _freq.SelectionChanged -= FreqChangedHandler;
        }

        void HighSpeedToggledHandler(object sender, ToggledEventArgs e)
        {
            OnChanged();
        }

        void FreqChangedHandler()
        {
            OnChanged();
        }

        /// <summary>
        /// Marks the frame rate as custom (-1) before reporting.
        /// </summary>
        void FreqCustomValueSelectedHandler()
        {
            _fps.SelectedValue = -1;
            OnChanged();
        }



        /// <summary>
        /// Example: 25 maps to 1200, the list becomes about 1199.00 to 1200.99 (limit 1205) and the
        /// middle entry, near 1200, is selected. For -1 the base is 599.4.
        /// </summary>
        void FpsChangedHandler()
        {
            var fps = _fpsMap[_fps.SelectedValue];
            _freq.SetFrequency(fps, 1205f);
            var ii = _freq.Data.Length / 2;
            var newFreq = _freq.Data[ii];
            _freq.SelectedValue = newFreq;
            OnChanged();
        }

        void OnChanged()
        {
            // First argument is whether the switch is shown, second its state; fps and freq are
            // the current selections.
            var data = new PwmData(_highSpeed.IsVisible , _highSpeed.Switch.IsToggled, _fps.SelectedValue, _freq.SelectedValue);
            Changed?.Invoke(data);
        }
    }

    class FloatScroller : Scroller<float>
    {
        /// <summary>
        /// The success flag of TryParseFloatValue is ignored and its out value returned as is.
        /// </summary>
        protected override float ParseEntryText(string text)
        {
            EntryHelper.TryParseFloatValue(text, out var a);
            return a;
        }
    }

    class FpsScroller : FloatScroller
    {
        protected override string FormatString(float value)
        {
            return PwmData.FormatFps(value);
        }
    }

    class FreqScroller : FloatScroller
    {
        /// <summary>
        /// Raised after a typed value that parsed has been applied, whether it matched a list entry
        /// or not.
        /// </summary>
        public event System.Action CustomValueSelected;

        protected override string FormatString(float value)
        {
            return  PwmData.FormatFreq(value);
        }

        /// <summary>
        /// Unparseable text is ignored. A value found exactly in the list is just selected;
        /// otherwise it is clamped to 200..2410, the list is rebuilt around it and it is selected.
        /// Example: 3000 becomes 2410 and the list runs about 2409.00 to 2410.
        /// </summary>
        protected override void OnEntryUnfocused(string text)
        {
            if (!EntryHelper.TryParseFloatValue(text, out var n)) return;
            var index = Array.IndexOf(Data, n);
            if (index >= 0 && index < Data.Length)
            {
                SelectedValue = n;
            }
            else
            {
                if (n < 200f)
                {
                    n = 200f;
                }
                if (n > 2410f)
                {
                    n = 2410f;
                }
                SetFrequency(n, 2410f);
                SelectedValue = n;
            }

            CustomValueSelected?.Invoke();
        }

        /// <summary>
        /// Builds candidates from freq-1 to just under freq+1 in 0.01 steps, dropping any above MAX
        /// or below 200; the step is added in float, so values are approximate. Example: freq 200
        /// keeps only about 200.00 to 200.99, roughly half the list.
        /// </summary>
        public void SetFrequency(float freq, float MAX)
        {

            var a = new List<float>();
            for (float i = -1f; i < 1f; i+= 0.01f)
            {
                var n = freq + i;
                if (n > MAX) continue;
                if (n < 200f) continue;
                a.Add(n);
            }
            Data = a.ToArray();
        }
    }
}
