/*
 * Shows a horizontally scrolling strip of effect-group icons and keeps one of them centered and
 * highlighted. The icons are built once from EffectsRepository.GetGroups(). A tap or the end of a
 * scroll leads to IconClickedHandler, which sets GroupEffectId, centers and highlights the icon
 * through SetCurrentIcon, and raises Changed. Colors reach the icons either at once or through a
 * 500 ms debounce in RenderIcons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class EffectGroupSelectorView : CustomScrollView
    {
        private readonly IEditor _editor;
        private readonly StackLayout _stack;
        /// <summary>
        /// Holds the same icons as _stack's children, in the same order, so lookups by EffectId and
        /// by position need not walk the layout.
        /// </summary>
        private readonly List<EffectIconView> _icons;
        private EffectIconView _selectedIcon;
        private bool _initiated;
        private EffectIconView _layersIcon;

        public int GroupEffectId
        {
            get => _groupEffectId;
            set
            {
                // Setting the current value does nothing. An id with no matching icon is still
                // stored, but the highlighted icon stays as it was.
                if (_groupEffectId == value)
                    return;

                _groupEffectId = value;
                var icon = _icons.FirstOrDefault(x => x.EffectId == _groupEffectId);
                if (icon != null)
                    SetCurrentIcon(icon);
            }
        }

        /// <summary>
        /// Raised on every tap or scroll-settled pick, even when the group id did not change.
        /// </summary>
        public Action Changed;

        /// <summary>
        /// Starting at -1 means the first assignment of a real id passes the equality check.
        /// </summary>
        private int _groupEffectId = -1;
        private int _renderCounter;
        private double _horizontalPadding;

        public EffectGroupSelectorView(IEditor editor)
        {
            _editor = editor;
            var height = App.Sizes.EffectGroupSelectorHeight;
            var spacing = Device.Idiom == TargetIdiom.Tablet ? App.Sizes.Small : App.Sizes.EffectGroupSelectorSpacing;
            IsHorizontalScrollBarVisible = false;
            Orientation = ScrollOrientation.Horizontal;
            Margin = new Thickness(-App.Sizes.EditorPadding, 0);
            HeightRequest = height;
            IsTouchesRecogniserEnabled = true;

            _stack = new StackLayout
            {
                HeightRequest = height,
                Spacing = spacing,
                Orientation = StackOrientation.Horizontal
            };

            _icons = new List<EffectIconView>();
            foreach (var group in EffectsRepository.GetGroups())
            {
                // Each icon is square, with its width equal to the strip height, and has no
                // border. These initializer values override the ones the EffectIconView
                // constructor set.
                var icon = new EffectIconView(group.EffectId)
                {
                    BorderSize = 0,
                    WidthRequest = height
                };
                icon.Clicked += IconClickedHandler;
                _stack.Children.Add(icon);
                _icons.Add(icon);
            }

            // First throws if no group has EffectId 999.
            _layersIcon = _icons.First(x => x.EffectId == 999);

            Content = _stack;

            SetScrollAnimationEndAction();
            OnScrollAnimationEnded += ScrollTouchEndedHandler;
            
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > -1 && height > -1)
            {
                // Padding of half the leftover width lets the first and last icons reach the
                // center. For example, Width 400 and height 80 give 160 on each side, so an
                // 80-wide icon sits at 160..240, centered in the viewport.
                _horizontalPadding = (Width - height) / 2;
                _stack.Padding = new Thickness(_horizontalPadding, 0);
            }
        }

        public void SetColors(EffectColors colors)
        {
            foreach (var icon in _icons)
                icon.EColors = colors;
        }

        public void UpdateLayerIcon()
        {
            if (_layersIcon != null && _editor.Program != null)
                _layersIcon.Layers = _editor.Program.Layers;
        }

        private async void ScrollTouchEndedHandler()
        {
            // An icon is centered when its X equals ScrollX + _horizontalPadding, so this takes
            // the first icon no more than half a width left of that spot. With padding 160, width
            // 80 and ScrollX 100, the threshold is 220, so an icon at X 240 wins over one at 160.
            var icon = _icons.FirstOrDefault(
                i => i.X >= ScrollX + _horizontalPadding - i.Width / 2);
            // When no icon qualifies, the first or the last icon is picked, depending on which
            // side of the padding the scroll stopped.
            icon = icon ?? (ScrollX < _horizontalPadding ? _icons.First() : _icons.Last());
            var skipAnimation = Device.RuntimePlatform == Device.iOS;
            ScrollToAsync(icon, ScrollToPosition.Center, skipAnimation);
            // The pause gives the centering scroll time to run before the selection is applied,
            // which scrolls again.
            await Task.Delay(250);
            IconClickedHandler(icon);
        }

        private void IconClickedHandler(EffectIconView icon)
        {
            GroupEffectId = icon.EffectId;
            Changed?.Invoke();
        }

        private async void SetCurrentIcon(EffectIconView icon)
        {
            if (_selectedIcon != null)
                _selectedIcon.IsSelected = false;

            // On the first selection the strip scrolls instantly to the far end and waits 200 ms
            // before the flag is set and the icon is centered.
            if (!_initiated)
            {
                await ScrollTo(App.Sizes.EffectGroupSelectorHeight * _icons.Count, 0, 0);
                await Task.Delay(200);
                _initiated = true;
            }
            await base.ScrollToAsync(icon, ScrollToPosition.Center, false);

            // The old icon is cleared before the awaits, but _selectedIcon changes only after
            // them.
            _selectedIcon = icon;
            _selectedIcon.IsSelected = true;
        }


        public async void RenderIcons(EffectColors colors)
        {
            // When the strip's bottom lies below the editor's AbsoluteY, the icons near the
            // viewport are recolored at once. These span from one strip-height left of the
            // viewport to its right edge.
            if (this.GetAbsoluteY() + Height > _editor.AbsoluteY)
            {
                var icons = _icons.Where(x => x.X - ScrollX > -Height && x.X - ScrollX < Width);
                RenderIcons(icons, colors);
            }

            // Each call bumps the counter, and after 500 ms only the call still holding the latest
            // value recolors every icon. For example, three calls 100 ms apart give one full pass,
            // from the third call.
            _renderCounter++;
            var index = _renderCounter;
            await Task.Delay(500);

            if (index == _renderCounter)
                RenderIcons(_icons, colors);

        }

        private void RenderIcons(IEnumerable<EffectIconView> icons, EffectColors effectColors)
        {
            foreach (var icon in icons)
                icon.EColors = new EffectColors(effectColors);
        }
    }
}
