/*
 * Edits a PwmData value with three controls: a frame-rate scroller, a frequency scroller that also
 * accepts typed text, and an optional high-speed switch. Picking a frame rate looks up a centre
 * frequency in _fpsMap, rebuilds the frequency list around it and selects the list's middle item.
 * Typing a custom frequency instead moves the frame-rate selection to -1. Every change builds a
 * fresh PwmData in OnChanged and passes it to the Changed callback, so the caller sees each edit
 * at once and not only on OK. The OK button only closes the popup.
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
        /// Keys are the frame rates offered by the fps scroller, and values are the frequency the
        /// Hz list is centred on when that rate is picked. The -1 key is what
        /// FreqCustomValueSelectedHandler selects after a typed frequency, so it must stay a key,
        /// because FpsChangedHandler indexes the map with whatever the fps scroller has selected.
        /// </summary>
        private readonly Dictionary<float, float> _fpsMap = new Dictionary<float, float>
        {
            {-1, 599.4f},
            {23.976f, 1198.8f},
            {24, 1200f},
            {25, 1200f},
            {29.97f, 1198.8f},
            {30, 1200f},
            {50, 1200f},
            {59.94f, 1198.8f},
            {60, 1200f},
            {70, 1190f}
        };

        private readonly FpsScroller _fps;
        private readonly FreqScroller _freq;
        private readonly SwitchWithLabel _highSpeed;

        public Action<PwmData> Changed { get; set; }

        public AntiFlickerPopup(PwmData data)
        {
            Title = Localization.Current.antiflicker_title;

            // Row 0 holds the description across both columns. Rows 1 and 2 hold the fps and Hz
            // scrollers, with their labels in the narrow first column. Row 3 holds the high-speed
            // switch when it applies.
            var container = new Grid
            {
                Margin = new Thickness(0, -SelmerelSizes.Spacing),
                RowSpacing = SelmerelSizes.Spacing,
                ColumnSpacing = 0,
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Auto)
                    },
                    new RowDefinition
                    {
                        Height = SelmerelSizes.StandardHeight
                    },
                    new RowDefinition
                    {
                        Height = SelmerelSizes.StandardHeight
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    }
                },
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition
                    {
                        Width = SelmerelSizes.StandardHeight
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    },
                }
            };
            var description = new SelmerelMicroLabel
            {
                Text = Localization.Current.antiflicker_description,
                LineBreakMode = LineBreakMode.WordWrap
            };
            var fpsLabel = new SelmerelMicroLabel
            {
                Text = Localization.Current.general_fps,
                VerticalOptions = LayoutOptions.Center
            };
            var hzLabel = new SelmerelMicroLabel
            {
                Text = Localization.Current.general_hz,
                VerticalOptions = LayoutOptions.Center
            };

            // The scroller's items are the map keys, so any rate the user selects can be looked up
            // in _fpsMap.
            _fps = new FpsScroller
            {
                HasUnderline = true,
                VerticalOptions = LayoutOptions.Center,
                Data = _fpsMap.Keys.ToArray(),
                VisibleItemsCount = 3, TapEnabled = true, // the live Scroller selects by taps only
                SelectedValue = data.Fps
            };
            // This is attached only after SelectedValue was set from data, so the initial
            // selection never runs FpsChangedHandler, which would replace data.Freq with the
            // middle of that rate's frequency list.
            _fps.SelectionChanged += FpsChangedHandler;

            _freq = new FreqScroller
            {
                HasUnderline = true,
                IsEntryVisible = true,
                VerticalOptions = LayoutOptions.Center,
                EntryBackgroundColor = Color.FromUint(0xff333333),
                VisibleItemsCount = 3, TapEnabled = true
            };
            _freq.EntryFocused += EntryFocusedHandler;
            _freq.EntryUnfocused += EntryUnfocusedHandler;
            // Data is rebuilt around the stored frequency, capped at 2410, before SelectedValue is
            // assigned, so the list holds values near data.Freq when it is selected. As with the
            // fps scroller, the change handlers are attached after this.
            _freq.SetFrequency(data.Freq, 2410f);
            _freq.SelectedValue = data.Freq;
            _freq.SelectionChanged += FreqChangedHandler;
            _freq.CustomValueSelected += FreqCustomValueSelectedHandler;

            container.Children_Add(description, 0, 0);
            Grid.SetColumnSpan(description, 2);
            container.Children_Add(fpsLabel, 0, 1);
            container.Children_Add(hzLabel, 0, 2);
            container.Children_Add(_fps, 1, 1);
            container.Children_Add(_freq, 1, 2);

            // A null HighSpeed means the option does not apply. The switch is still created, but
            // it is hidden and left out of the grid, so OnChanged can read it without null checks
            // and reports the absence through IsVisible.
            var highSpeed = data.HighSpeed ?? false;
            _highSpeed = new SwitchWithLabel(Localization.Current.antiflicker_highspeed_pwm, highSpeed);
            _highSpeed.Label.FontSize = SelmerelSizes.Micro;
            _highSpeed.IsVisible = data.HighSpeed.HasValue;
            if (data.HighSpeed.HasValue)
            {
                _highSpeed.Label.TextColor = Colors.White;
                _highSpeed.Switch.Toggled += HighSpeedToggledHandler;

                container.Children_Add(_highSpeed, 0, 3);
                Grid.SetColumnSpan(_highSpeed, 2);
            }

            Content = container;

            AddOKButton(CloseHandler);
        }

        private void EntryUnfocusedHandler()
        {
            OnKeyboardHide();
        }

        private void EntryFocusedHandler()
        {
            OnKeyboardShow();
        }

        private void CloseHandler(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Detaches the two scroller selection handlers, so selection changes after the popup has
        /// gone send no more PwmData through Changed.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();

            _fps.SelectionChanged -= FpsChangedHandler;
            _freq.SelectionChanged -= FreqChangedHandler;
        }

        private void HighSpeedToggledHandler(object sender, ToggledEventArgs e)
        {
            OnChanged();
        }

        private void FreqChangedHandler()
        {
            OnChanged();
        }

        /// <summary>
        /// A typed frequency no longer belongs to a preset rate, so the fps selection moves to the
        /// -1 key before the change is reported.
        /// </summary>
        private void FreqCustomValueSelectedHandler()
        {
            _fps.SelectedValue = -1;
            OnChanged();
        }

        /// <summary>
        /// Example: picking 25 maps to 1200. SetFrequency(1200, 1205) fills Data with about 200
        /// values from 1199 up to just under 1201 in 0.01 steps. The item at index Length / 2,
        /// about 100, is close to 1200 and becomes the selection.
        /// </summary>
        private void FpsChangedHandler()
        {
            var selectedFps = _fpsMap[_fps.SelectedValue];
            _freq.SetFrequency(selectedFps, 1205f);

            var data = _freq.Data;
            var selectedFreq = data[data.Length / 2];
            _freq.SelectedValue = selectedFreq;
            OnChanged();
        }

        private void OnChanged()
        {
            // The first argument is whether the switch is shown, which mirrors
            // data.HighSpeed.HasValue, so a receiver can tell an absent option from one that is
            // switched off.
            var data = new PwmData(_highSpeed.IsVisible, _highSpeed.Switch.IsToggled, _fps.SelectedValue, _freq.SelectedValue);
            Changed?.Invoke(data);
        }
    }
}
