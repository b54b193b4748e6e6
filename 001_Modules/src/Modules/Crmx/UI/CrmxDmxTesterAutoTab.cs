/*
 * Builds the auto page of the DMX tester, with a choice between the fade and RGB chase patterns
 * and a speed element that starts at 255. A button click, a speed change, a confirmed double-tap
 * entry and the tab appearing all call Send. Send packs the current pattern and speed into a
 * package for the throttler. The throttler is given this tab when it is built. OnSend takes the
 * same two values, reschedules the parent's heartbeat and calls CrmxDmxTester.SendAuto.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxDmxTesterAutoTab : SelmerelTab
    {
        private readonly CrmxDmxTesterPopup _parent;

        private readonly RadioButton _fadeButton;
        private readonly RadioButton _rgbButton;
        private readonly CrmxDmxTesterAutoElement _speed;

        private readonly CrmxDmxTesterAutoThrottler _throttler;

        public CrmxDmxTesterAutoTab(CrmxDmxTesterPopup parent)
        {
            _parent = parent;
            var root = new ElementGrid(rowCount: 10, columnCount: 2, rowSpacing: 5);
            root.Padding = SelmerelSizes.Spacing;

            var i = 0;

            var patternLabel = new DoubleLabel { Title = Localization.Current.todo_crmx_pattern };
            _fadeButton = new RadioButton { State = RadioButtonState.Selected, Title = Localization.Current.todo_crmx_fade };
            _fadeButton.Clicked += ButtonClickedHandler;
            _rgbButton = new RadioButton { State = RadioButtonState.Normal, Title = Localization.Current.todo_crmx_rgb_chase };
            _rgbButton.Clicked += ButtonClickedHandler;
            root.AddElementControls(i++, patternLabel, _fadeButton, _rgbButton);

            // Skips row 1, which leaves a blank row between the pattern choice and the speed
            // label.
            i++;

            var speedLabel = new SelmerelLabel { Text = Localization.Current.todo_crmx_speed };
            root.AddElementControls(i++, speedLabel);
            _speed = new CrmxDmxTesterAutoElement { Value = 255 };
            _speed.ValueChanged += SpeedValueChangedHandler;
            _speed.SliderDoubleTapped += SpeedDoubleTappedHandler;
            root.AddElementControls(i++, _speed);

            Content = root;

            // Created last, so every control that Send reads already exists.
            _throttler = new CrmxDmxTesterAutoThrottler(this);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Sends the current settings each time the tab is shown, so switching from the manual
            // tab hands control back to the auto pattern.
            Send();
        }

        /// <summary>
        /// Keeps the two buttons exclusive by hand: the clicked one becomes Selected and the other
        /// goes back to Normal.
        /// </summary>
        private void ButtonClickedHandler(object sender, EventArgs e)
        {
            var button = (RadioButton)sender;
            button.State = RadioButtonState.Selected;
            if (button == _fadeButton)
                _rgbButton.State = RadioButtonState.Normal;
            else
                _fadeButton.State = RadioButtonState.Normal;

            Send();
        }

        private void SpeedValueChangedHandler(object sender, EventArgs e) =>
            Send();

        private async void SpeedDoubleTappedHandler(object sender, EventArgs e)
        {
            var element = sender as CrmxDmxTesterAutoElement;
            // The entry is limited to 0..255, so the cast to byte below always fits.
            var popup = new IntegerValueEntryPopup(element.Value, min: 0, max: 255) { Title = Localization.Current.todo_crmx_speed };
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            // Leaves the value unchanged and sends nothing when the entry is cancelled.
            if (result != PopupResult.OK)
                return;
            element.Value = (byte)popup.Result;

            Send();
        }

        private void Send()
        {
            // Only the RGB chase state is sent, so false means fade.
            var rgbChase = _rgbButton.IsSelected;
            var speed = _speed.Value;
            var package = new CrmxDmxTesterAutoThrottlerPackage { RgbChase = rgbChase, Speed = speed };
            _throttler.Send(package);
        }

        public void OnSend(bool rgbChase, int speed)
        {
            _parent.ScheduleHeartBeat();
            CrmxDmxTester.SendAuto(rgbChase, speed);
        }
    }
}
