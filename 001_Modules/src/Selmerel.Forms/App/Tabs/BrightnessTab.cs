/*
 * Shows the brightness tab by rebuilding its whole content on each appearance, each data message
 * and each settings toggle. The content is a header, the master element, a description label, one
 * element per set target when only set targets are selected, and two switches for showing lock and
 * flash buttons. Elements call back through IBrightnessTab to place their controls in the
 * ElementGrid and to send values, which go through a BrightnessThrottler. Toggling a switch flips
 * its preference and schedules a rebuild after refreshing the target observer.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BrightnessTab : CoreTab, IBrightnessTab, INavigationDataElement
    {
        private const int PADDING = 10;
        private ElementGrid _elementGrid;
        private BrightnessTabElement _masterElement;
        private readonly List<BrightnessTabElement> _elements;
        private readonly BrightnessThrottler _throttler;

        public BrightnessTab()
        {
           var padding = 10;

           Padding = new Thickness(padding);

           _throttler = new BrightnessThrottler();
           _elements = new List<BrightnessTabElement>();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Refresh();
            // Refresh must run first, because it creates _masterElement, which anchors the hint to
            // the master slider.
            SelmerelNavigation.Current.ShowHint(Hint.BrightnessTab, _masterElement.Slider);
        }

        public override void OnDisappearing()
        {
            DataService.Instance.RefreshTargetObserver();
            base.OnDisappearing();
        }

        public override IEnumerable<SelmerelImageButton> GetToolbarButtons()
        {
            return new SelmerelImageButton[]
            {

            };
        }

        private void Refresh()
        {
            // Each rebuild drops the previous elements and replaces the grid and the scroll
            // content with new ones.
            _elements.Clear();

            var masterOnly = DataService.Instance.IsOnlySetTargetsSelected();
            // Target rows appear only when IsOnlySetTargetsSelected returns true. Otherwise only
            // the master row is built.
            var setTargets = masterOnly ? DataService.Instance.GetSortedSetTargets() : new List<ITarget>();

           // The row count covers the header, the master row, the description and each target,
           // plus PADDING spare rows that hold the two switches. For example, four targets give 3
           // + 4 + 10 = 17 rows.
           _elementGrid = new ElementGrid(3 + setTargets.Count() + PADDING, 2, 5);
           var elementIndex = 0;
            var header = new SelmerelLabel()
            {
                Text = Localization.Current.brightness_header,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = SelmerelSizes.StandardHeight,
            };
            // Rows are assigned in order: the header at 0, the master at 1, the description at 2,
            // targets from 3, and then the two switches.
            _elementGrid.AddElementControls(elementIndex++, 0, header);

            _masterElement = new BrightnessTabElement(elementIndex: elementIndex++, tab: this);
            _elements.Add(_masterElement);

            var masterOnlyLabel = new SelmerelLabel()
            {
                Padding = new Thickness(0, 10, 0, 0),
                Text = !masterOnly ? Localization.Current.brightness_master_desc : Localization.Current.brightness_master_desc_submaster,
                HorizontalTextAlignment = TextAlignment.Center,
                HeightRequest = (!masterOnly ? 2 : 1) * SelmerelSizes.StandardHeight,
            };
            _elementGrid.AddElementControls(elementIndex++, 0, masterOnlyLabel);

            foreach (var target in setTargets)
            {
                var element = new BrightnessTabElement(elementIndex: elementIndex++, tab: this, target: target);
                _elements.Add(element);
            }

           var lockSwitch = new GridSwitchWithLabel("Show Lock Buttons", SelmerelPref.lock_buttons);
            _elementGrid.AddElementControls(elementIndex++, lockSwitch);
            lockSwitch.Switch.Toggled += LockButtonsSwitchToggledHandler;

            var flashSwitch = new GridSwitchWithLabel("Show Flash Buttons", SelmerelPref.flash_buttons);
            _elementGrid.AddElementControls(elementIndex++, flashSwitch);
            flashSwitch.Switch.Toggled += FlashButtonsSwitchToggledHandler;

            var scrollContainer = new CustomScrollView();
            scrollContainer.Content = _elementGrid;
            Content = scrollContainer;
        }

        public void AddElementControls(int rowIndex, params View[] controls)
        {
            _elementGrid.AddElementControls(rowIndex, controls);
        }

        public void AddElementControls(int rowIndex, Label label, params View[] controls)
        {
            _elementGrid.AddElementControls(rowIndex, label, controls);
        }

        /// <summary>
        /// Each value is packed with its target, or null for the master, and handed to the
        /// throttler.
        /// </summary>
        public void SendValue(ITarget target, float value)
        {
            var package = new BrightnessThrottlerPackage
            {
                Target = target,
                Value = value
            };
            _throttler.Send(package);
        }

        private void LockButtonsSwitchToggledHandler(object sender, ToggledEventArgs e)
        {
            // Turning the option off clears the master lock and every target's lock, and saves the
            // targets in one update.
            SelmerelPref.lock_buttons = !SelmerelPref.lock_buttons;

            if (!SelmerelPref.lock_buttons)
            {
                // reset all locks when user disables this option
                SelmerelPref.master_locked = false;

                var targets = DataService.Instance.GetTargets().ToList();
                foreach (var target in targets)
                {
                    target.IsLocked = false;
                }

                DataService.Instance.UpdateTargets(targets);
            }

            RefreshEx();
        }

        private void FlashButtonsSwitchToggledHandler(object sender, ToggledEventArgs e)
        {
            SelmerelPref.flash_buttons = !SelmerelPref.flash_buttons;
            RefreshEx();
        }

        private void RefreshEx()
        {
            // The target observer is refreshed before the rebuild. The rebuild itself is posted to
            // the main thread's queue instead of running inside the switch's Toggled event.
            DataService.Instance.RefreshTargetObserver();
            Device.BeginInvokeOnMainThread(Refresh);
        }

        void INavigationDataElement.OnMessage()
        {
            // A data message rebuilds the content immediately.
            Refresh();
        }
    }
}
