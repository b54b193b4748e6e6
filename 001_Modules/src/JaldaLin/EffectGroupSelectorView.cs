/*
 * Shows every effect group as a horizontally scrolling row of icons and keeps one group selected.
 * A selection can come from the GroupEffectId setter, a tap, or the scroll position shortly after
 * scrolling stops. Each path sets GroupEffectId, which calls SetCurrentIcon when the id changes
 * and matches an icon; taps and scroll snaps also raise Changed. RenderIcons repaints the icons in
 * the viewport at once and the rest after a debounce. _initiated stays false until the first
 * selection finishes, so scroll events before that are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;

namespace JaldaLin {
    public class EffectGroupSelectorView : ScrollView  {

        private readonly IEditor _editor;

        private readonly List<EffectIconView> _icons;
        private EffectIconView _selectedIcon;
        private readonly EffectIconView _layersIcon;
        private readonly StackLayout _stack;
        private int _renderCounter;
        public Action Changed;
        /// <summary>
        /// -1 means no group is selected yet, so the first assignment of any other id goes through.
        /// </summary>
        private int _groupEffectId = -1;
        /// <summary>
        /// Cancelled and replaced on every scroll event, so only the last event within 350 ms leads
        /// to a snap.
        /// </summary>
        private CancellationTokenSource _scrollCts;
        private bool _initiated;

        public int GroupEffectId {
            get => _groupEffectId;
            set {
                if (_groupEffectId == value)
                    return;
                // The id is stored even when no icon matches it; the highlighted icon then stays
                // on the previous group.
                _groupEffectId = value;
                var icon = _icons.FirstOrDefault(x => x.EffectId == _groupEffectId);
                if (icon == null)
                    return;
                SetCurrentIcon(icon);
            }
        }

        public EffectGroupSelectorView(IEditor editor) {
            AutomationId = "effect_group_selector_scroll";
            _editor = editor;
            var height = SelmerelSizes.EffectGroupSelectorHeight;
            var spacing = SystemInfo.Current.IsPhone ? SelmerelSizes.StandardSpacing : SelmerelSizes.EffectGroupSelectorSpacing;

            HorizontalScrollBarVisibility = ScrollBarVisibility.Always;
            Orientation = ScrollOrientation.Horizontal;
            Margin = new Thickness(-SelmerelSizes.EditorPadding, 0);
            HeightRequest = height;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            _stack = new StackLayout {
                HeightRequest = height,
                Spacing = spacing,
                Orientation = StackOrientation.Horizontal,
            };
            _icons = new List<EffectIconView>();
            foreach (var group in EffectsRepository.GetGroups()) {
                var icon = new EffectIconView(group.EffectId) {BorderSize = 0, WidthRequest = height};
                icon.Clicked += IconClickedHandler;
                _stack.Children.Add(icon);
                _icons.Add(icon);
            }
            // First throws if no group has id 999; that icon is the one whose Layers
            // UpdateLayerIcon refreshes.
            _layersIcon = _icons.First(x => x.EffectId == 999);
            // Left and right padding are each half the view's width, so the first and last icons
            // can still be scrolled to the centre; at a width of 400 each side gets 200.
            SetBinding(PaddingProperty, new Binding(WidthProperty.PropertyName, BindingMode.Default,
                new FuncConverter<double, Thickness>(w => new Thickness(w/2, 0)), null, null, this));
            Content = _stack;
            Scrolled += OnScrolledHandler;
        }

        private void OnScrolledHandler(object sender, ScrolledEventArgs e) {
            if (!_initiated || !IsVisible)
                return;
            // The pending snap and any running scroll animation are stopped before a new delay
            // starts.
            if (_scrollCts != null) {
                _scrollCts.Cancel();
                _scrollCts.Dispose();
                this.CancelAnimations();
            }
            _scrollCts = new CancellationTokenSource();

            // - shortly after user stopped scrolling
            Task.Delay(350, _scrollCts.Token).ContinueWith(async task => {
                // OnlyOnRanToCompletion drops the continuation when the delay is cancelled, and
                // FromCurrentSynchronizationContext runs it on the UI context, where layout values
                // and ScrollToAsync are used.
                if (task.IsFaulted && task.Exception != null) {
                    return;
                }
                if (task.Status == TaskStatus.Canceled) {
                    return;
                }
                // With the padding binding, HorizontalThickness equals Width, so edge is 0 and
                // offset is just the scroll position. The first icon whose X is at least offset
                // minus its width wins: with icons 60 wide at X 0, 70, 140, 210 and ScrollX 180,
                // the threshold is 120 and the icon at 140 is chosen.
                var edge = Width/2 - Padding.HorizontalThickness/2;
                var offset = e.ScrollX + edge;

                var icon = _icons.FirstOrDefault(i => i.X >= offset - i.Width);
                // If no icon lies past the threshold, one of the two end icons is used instead.
                if (icon == null)
                    icon = ScrollX < edge ? _icons.First() : _icons.Last();

                var animated = SystemInfo.Current.IsIOS;
                await ScrollToAsync(icon, ScrollToPosition.Center, animated);
                // Going through the tap handler means a snap also raises Changed, even when the
                // group did not change.
                IconClickedHandler(icon);
                return;
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Every icon gets the same colors instance here, while RenderIcons hands each icon its own
        /// copy.
        /// </summary>
        public void SetColors(EffectColors colors) {
            foreach (var icon in _icons) {
                icon.EColors = colors;
            }
        }

        public void UpdateLayerIcon() {
            if (_layersIcon != null && _editor.Program != null)
                _layersIcon.Layers = _editor.Program.Layers;
        }

        private void IconClickedHandler(EffectIconView icon) {
            GroupEffectId = icon.EffectId;
            Changed?.Invoke();
        }

        /// <summary>
        /// This method is async void, so callers do not wait for it. The old icon is deselected at
        /// once, but the new one is marked only after the 200 ms delay and the scroll, which leaves
        /// a short gap with nothing selected.
        /// </summary>
        private async void SetCurrentIcon(EffectIconView icon) {
            if (_selectedIcon != null) {
                _selectedIcon.IsSelected = false;
            }
            var animated = SystemInfo.Current.IsIOS;
            await Task.Delay(200);
            await ScrollToAsync(icon, ScrollToPosition.Center, animated);
            _selectedIcon = icon;
            _selectedIcon.IsSelected = true;
            _initiated = true;
        }

        /// <summary>
        /// Each call increments _renderCounter, and only the call that is still the latest after
        /// 500 ms repaints every icon.
        /// </summary>
        public async void RenderIcons(EffectColors colors) {
            // if we can see the selector..
            if (UIUtils.GetLocationOnPage(this).Y + Height > _editor.AbsoluteY) {
                // An icon counts as visible when its X relative to the scroll lies between minus
                // one view height and the view width. Icons are as wide as the view is high, so
                // partly shown icons are included.
                var icons = _icons.Where(x => x.X - ScrollX > -Height && x.X - ScrollX < Width);
                RenderIcons(icons, colors);
            }
            _renderCounter += 1;
            var index = _renderCounter;
            await Task.Delay(500);
            if (index != _renderCounter)
                return;
            RenderIcons(_icons, colors);
        }

        private void RenderIcons(IEnumerable<EffectIconView> icons, EffectColors effectColors) {
            foreach (var icon in icons)
            {
                icon.EColors = new EffectColors(effectColors);
            }
        }
    }
}
