/*
 * Builds a scrolling brightness page: a header, a master slider element, a description label, one
 * element per set target when only set targets are selected, and, behind a dev feature flag, two
 * preference switches. Each Refresh throws away the previous grid and element list and builds both
 * again; it runs on appearing and after either switch is toggled. Elements are given this tab,
 * place their controls through the AddElementControls forwards and report slider changes through
 * SendValue, which routes them to a single shared throttler.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public class BrightnessTab : BaseTab, IBrightnessTab
    {
        private const int PADDING = 10;

        private ElementGrid _elementGrid;
        /// <summary>
        /// Replaced on every Refresh; OnAppearing reads it right after Refresh to attach the slider
        /// hint.
        /// </summary>
        private BrightnessTabElement _masterElement;
        private List<BrightnessTabElement> _elements;
        /// <summary>
        /// Created once per tab, so it outlives grid rebuilds and is shared by every element, old
        /// and new.
        /// </summary>
        private readonly BrightnessThrottler _throttler;

        public BrightnessTab()
        {
            Padding = new Thickness(PADDING);
            _throttler = new BrightnessThrottler();
            _elements = new List<BrightnessTabElement>();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Refresh();
            // Must follow Refresh, since _masterElement is still null before the first Refresh.
            App.Current.CorePage.ShowHint(Hints.HINT_SLIDER, _masterElement.Slider);
        }

        public override void OnDisappearing()
        {
            DataService.Instance.RefreshTargetObserver();
            base.OnDisappearing();
        }

        public override IEnumerable<SelmerelImageButton> GetToolbarButtons()
        {
            return new SelmerelImageButton[0];
        }

        private void Refresh()
        {
            // Elements from the previous build are dropped because new ones are created below for
            // the new grid.
            _elements.Clear();

            bool isOnlySetTargetsSelected = DataService.Instance.IsOnlySetTargetsSelected();

            int setTargetCount = 0;
            if (isOnlySetTargetsSelected)
            {
                setTargetCount = DataService.Instance.GetSetTargets().Count();
            }
            // Three fixed rows (header, master, description) plus one per set target plus PADDING
            // spare rows, which also hold the two optional switch rows; with 4 set targets that is
            // 3 + 4 + 10 = 17, and with no set-target mode it is 13.
            _elementGrid = new ElementGrid(3 + setTargetCount + PADDING);
            int rowIndex = 0;

            //###### HEADER ######
            var labelTitle = new SelmerelLabel()
            {
                Text = Localization.Current.brightness_header,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = App.Sizes.StandardHeight,
            };
            _elementGrid.AddElementControls(rowIndex++, 0, labelTitle);

            //###### MASTER ######
            _masterElement = new BrightnessTabElement(rowIndex++, this);
            _elements.Add(_masterElement);

            //###### MASTER DESC ######   
            var labelDesc = new SelmerelLabel()
            {
                Text = isOnlySetTargetsSelected 
                    ? Localization.Current.brightness_master_desc_submaster
                    : Localization.Current.brightness_master_desc,
                TextColor = Color.White,
                FontSize = App.Sizes.Micro,
                HorizontalTextAlignment = TextAlignment.Center,
                HeightRequest = App.Sizes.GridDeltaY + (isOnlySetTargetsSelected ? 1 : 2) * App.Sizes.StandardHeight
            };
            // The label height is GridDeltaY plus one StandardHeight in set-target mode, two
            // otherwise.
            _elementGrid.AddElementControls(rowIndex++, -10, labelDesc);

            //####### TARGETS ######
            if (isOnlySetTargetsSelected)
            {
                // Sorted by Position so rows follow target order; the loop bound is the count
                // taken earlier, not targets.Count.
                List<ITarget> targets = DataService.Instance.GetSetTargets().OrderBy(t => t.Position).ToList();

                for (var i = 0; i < setTargetCount; i++)
                {
                    var element = new BrightnessTabElement(rowIndex++, this, targets[i]);
                    _elements.Add(element);
                }
            }

            //####### SYSTEM SETTINGS ######         
            if (App.Current.Features.Dev.FlashAndLockButtonsFeature)
            {
                // Each switch starts from its stored preference.
                var switchLock = new GridSwitchWithLabel("Show Lock Buttons", SelmerelPref.LockButtons);
                _elementGrid.AddElementControls(rowIndex++, switchLock);
                switchLock.Switch.Toggled += LockButtonsSwitchToggledHandler;

                var switchFlash = new GridSwitchWithLabel("Show Flash Buttons", SelmerelPref.FlashButtons);
                _elementGrid.AddElementControls(rowIndex++, switchFlash);
                switchFlash.Switch.Toggled += FlashButtonsSwitchToggledHandler;
            }

            //###### FINISH ######
            var scrollView = new CustomScrollView
            {
                Content = _elementGrid
            };

            Content = scrollView;
        }

        public void AddElementControls(int rowIndex, params View[] controls)
        {
            _elementGrid.AddElementControls(rowIndex, controls);
        }

        public void AddElementControls(int rowIndex, DoubleLabel label, params View[] controls)
        {
            _elementGrid.AddElementControls(rowIndex, label, controls);
        }

        public void SendValue(ITarget target, float value)
        {
            BrightnessThrottlerPackage package = new BrightnessThrottlerPackage()
            {
                Target = target,
                Value = value
            };
            // Values are not sent directly; the throttler receives each target/value pair as a
            // package.
            _throttler.Send(package); 
        }

        private void LockButtonsSwitchToggledHandler(object sender, ToggledEventArgs e)
        {
            // Flips the stored preference rather than reading e.Value, so it relies on the switch
            // and preference starting in step.
            SelmerelPref.LockButtons = !SelmerelPref.LockButtons;

            // Hiding lock buttons also clears the master lock and every target's lock and saves
            // the targets, so none stays locked once lock buttons are hidden.
            if (!SelmerelPref.LockButtons)
            {
                SelmerelPref.MasterLocked = false;
                var targets = DataService.Instance.GetTargets();
                foreach (ITarget target in targets)
                {
                    target.IsLocked = false;
                }
                DataService.Instance.UpdateTargets(targets);
            }
      
            RefreshEx();
        }

        private void FlashButtonsSwitchToggledHandler(object sender, ToggledEventArgs e)
        {
            SelmerelPref.FlashButtons = !SelmerelPref.FlashButtons;
            RefreshEx();
        }

        private void RefreshEx()
        {
            DataService.Instance.RefreshTargetObserver();
            // Refresh is queued on the main thread instead of called here, so the grid holding the
            // toggled switch is replaced only after this handler returns.
            Device.BeginInvokeOnMainThread(Refresh);
        }
    }
}
