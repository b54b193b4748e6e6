/*
 * A drop-down selector: tapping the control opens an overlay on the parent page that lists the
 * selectable entries, and picking one updates Value and raises ValueChanged once the overlay fades
 * out. Data maps each key to a view model. Subclasses build views with GetView and fill them with
 * UpdateView, both for the control face and for each list row. Show builds the rows, places the
 * overlay above or below the control depending on free screen space, and wires touch handlers;
 * Hide unwires them and fades the overlay out. The overlay views are static, so instances with the
 * same type arguments share them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public abstract partial class ComboBox<TValue, TViewModel, TView> : ContentView, ISizeAllocatedMixinClient where TValue : IComparable where TView : View
    {
        /// <summary>
        /// Used both to start the hide fade and to test whether it is still running, so a second
        /// tap during the fade is ignored.
        /// </summary>
        private const string HideAnimation = "HideAnimation";
        private readonly SizeAllocatedMixin _sizer;
        private readonly TView _currentView;
        private Point _point;
        private Point _lastPoint;
        /// <summary>
        /// Maps each row view built by BuildLayout back to its key, so a touched row can be turned
        /// into a value; it is rebuilt on every Show.
        /// </summary>
        private Dictionary<TView, TValue> _views;
        /// <summary>
        /// True from Show until the hide animation's completion callback runs.
        /// </summary>
        private bool _shown;
        private bool _itemSelected;
        private double _screenHeight;
        /// <summary>
        /// View model currently drawn on the face; UpdateCurrentView compares against it to skip
        /// redundant redraws.
        /// </summary>
        private TViewModel _selectedItem;
        /// <summary>
        /// These static fields are shared by every instance of the same closed generic type; page
        /// records which page they were built for.
        /// </summary>
        private static StackLayout _stack;
        private static CustomScrollView _scroll;
        private static TouchEffect _stackTouchEffect;
        private static BasePage page;
        private static TouchEffect _touchEffect;
        private static BoxView _box;
        private static Grid _shadowGrid;
        private Dictionary<TValue, TViewModel> _data;
        /// <summary>
        /// Set when the user picks a row while the list is open, and cleared by Show and at the end
        /// of Hide; it decides whether ValueChanged fires.
        /// </summary>
        private bool _userChangedValue;
        private TValue _value;

        protected abstract TView GetView();
        protected abstract void UpdateView(TView view, TViewModel viewModel);

        protected Color Color
        {
            get => _color;
            set
            {
                _color = value;

                if (_currentView != null)
                    _currentView.BackgroundColor = value;
            }
        }

        /// <summary>
        /// Placeholder key. The Data setter resets it to the first key, and IsSelectable keeps it
        /// out of the list.
        /// </summary>
        public TValue NoSelectableValue { get; set; }
        /// <summary>
        /// Hide raises ValueChanged when Value equals this key, even without a pick by the user.
        /// </summary>
        public TValue AlwaysSelectableValue { get; set; }

        /// <summary>
        /// Handlers can set Cancel to veto a row pick before Value changes.
        /// </summary>
        public event EventHandler<ValueChangingEventArgs> ValueChanging;
        public event Action ValueChanged;

        /// <summary>
        /// The setter rejects a null or empty map and ignores a map with the same key-value pairs
        /// as the current one. Otherwise it keeps the previous Value if that key still exists,
        /// falls back to the first selectable key if not, and forces the face to redraw.
        /// </summary>
        public Dictionary<TValue, TViewModel> Data
        {
            get => _data;
            set
            {
                if (value == null)
                {
                    Debugger.Break();
                    throw new Exception("value can not be null");
                }

                if (value.Count == 0)
                {
                    Debugger.Break();
                    throw new Exception("value can not be empty");
                }

                var exists = Data != null;

                object lastValue = null;

                if (exists)
                {
                    // Except compares whole KeyValuePair entries, so a new view model under the
                    // same key counts as a change.
                    if (Data.Except(value).Any() == false && value.Except(Data).Any() == false)
                    {
                        return;
                    }

                    lastValue = Value;
                }

                _data = value;
                // For example, with keys {0,1,2}, key 0 becomes the placeholder, the rows show 1
                // and 2, and Value becomes 1 unless the old value survives.
                NoSelectableValue = _data.Keys.First();
                var existSelectable = _data.Keys.Any(IsSelectable);

                // If no key is selectable and the old value is gone, _value is left as it was, and
                // UpdateCurrentView redraws only if that key is in the new map.
                if (exists && lastValue is TValue tValue && Data.ContainsKey(tValue))
                {
                    Value = tValue;
                }
                else if (existSelectable)
                {
                    Value = _data.Keys.First(IsSelectable);
                }

                UpdateCurrentView(true);
            }
        }

        public virtual TValue Value
        {
            get => _value;
            set
            {
                // While the list is open and the user has already picked, outside writes are
                // dropped, so they cannot override the pick before Hide reports it.
                if (_shown && _userChangedValue)
                    return;

                SetValue(value);
            }
        }

        /// <summary>
        /// Requires Data to be set. An unknown key falls back to the first key (the placeholder)
        /// instead of throwing.
        /// </summary>
        private void SetValue(TValue value)
        {
            if (Data == null)
            {
                Debugger.Break();
                throw new Exception("Data can not be null");
            }

            if (Data.ContainsKey(value)) _value = value;
            else _value = Data.Keys.First();

            UpdateCurrentView();
        }

        /// <summary>
        /// A cancelled ValueChanging leaves both Value and _userChangedValue untouched. SetValue is
        /// called directly, so the setter's guard does not block the user's own pick.
        /// </summary>
        private void ChangeValue(TView view)
        {
            if (ValueChanging != null)
            {
                var args = new ValueChangingEventArgs();
                ValueChanging(this, args);
                if (args.Cancel)
                    return;
            }

            var value = _views[view];

            SetValue(value);

            _userChangedValue = true;
        }

        /// <summary>
        /// Fades the face out over 100 ms, redraws it, then fades it back in. It is async void, so
        /// callers do not wait for it.
        /// </summary>
        private async void UpdateCurrentView(bool forceUpdate = false)
        {
            if (!Data.ContainsKey(_value))
                return;

            var viewModel = Data[_value];

            if (viewModel.Equals(_selectedItem) && !forceUpdate)
                return;

            _selectedItem = viewModel;

            await _currentView.FadeTo(0, 100);

            UpdateView(_currentView, _selectedItem);

            await _currentView.FadeTo(1, 100);
        }

        /// <summary>
        /// The face is input-transparent so touches reach the control's own effect. The Color
        /// setter skips the face while it is still null, so the color is copied to the face
        /// explicitly once it exists.
        /// </summary>
        protected ComboBox()
        {
            _color = Color.Transparent;

            _sizer = new SizeAllocatedMixin(this, 20);

            HeightRequest = App.Sizes.StandardHeight;
            Color = App.Colors.GrayColor;
            AccentColor = App.Colors.AccentColor;
            BackgroundColor = Color;
            IsClippedToBounds = false;

            var touchEffect = new TouchEffect();
            touchEffect.TouchAction += ComboBoxTouchHandler;
            Effects.Add(touchEffect);

            _currentView = GetView();
            _currentView.InputTransparent = true;
            _currentView.BackgroundColor = Color;
            Content = _currentView;
        }

        /// <summary>
        /// The shared overlay is rebuilt only when the hosting page differs from the one recorded.
        /// Handlers are added on every Show and removed in Hide, which keeps one subscription per
        /// open list.
        /// </summary>
        private void InitViews()
        {
            if (page != GetParentElement<BasePage>(this))
            {
                _stack = new StackLayout
                {
                    BackgroundColor = App.Colors.ComboBoxSeparatorColor,
                    Orientation = StackOrientation.Vertical,
                    Spacing = App.Sizes.EffectRendererBorder
                };

                _shadowGrid = new Grid
                {
                    IsVisible = false,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };

                _shadowGrid.AddShadow(10, Color.Black.MultiplyAlpha(0.7));

                _scroll = new CustomScrollView
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    IsVerticalScrollBarVisible = false,
                    Bounces = false,
                    IsVisible = false
                };

                _box = new BoxView();
                _touchEffect = new TouchEffect();
                _box.Effects.Add(_touchEffect);
                _stackTouchEffect = new TouchEffect();
                _stack.Effects.Add(_stackTouchEffect);
            }

            _stackTouchEffect.TouchAction += ItemsTouchHandler;
            _touchEffect.TouchAction += BackgroundTouchHandler;
        }

        /// <summary>
        /// Disabled on press so dragging on the control does not scroll the page; Hide turns it
        /// back on.
        /// </summary>
        private void SetParentScrollScrollable(bool value)
        {
            var scroll = GetParentElement<CustomScrollView>(this);

            if (scroll != null)
                scroll.Scrollable = value;
        }

        /// <summary>
        /// InitViews must run before BuildLayout, because BuildLayout fills the shared _stack and
        /// _scroll.
        /// </summary>
        private async void Show()
        {
            if (_shown)
                return;

            _userChangedValue = false;

            var size = GetPageSize(this);

            _screenHeight = size.Height;

            InitViews();

            BuildLayout();

            _shown = true;

            var screenPoint = Utils.GetScreenCoordinates(this);

            _shadowGrid.TranslationX = screenPoint.x;

            // The control counts as being in the upper half when it is closer to the top than to
            // the bottom; for example, y 200 on an 800-high page opens the list downward.
            var upperScreenHalf = screenPoint.y < _screenHeight - screenPoint.y;

            if (_box.Parent == null)
                AddToPage(_box);
            _box.IsVisible = true;

            if (_scroll.Parent == null)
                _shadowGrid.Children.Add(_scroll);

            if (_shadowGrid.Parent == null)
                AddToPage(_shadowGrid);

            // Each row is the control's height plus 1, minus 1 overall; for example, 3 selectable
            // rows at height 40 give 3*41-1=122.
            _stack.HeightRequest = Data.Keys
                .Count(IsSelectable) *
                (Height + 1) - 1;

            double maxHeight;

            if (upperScreenHalf)
            {
                await _scroll.ScrollToAsync(0, 0, false);

                // Room below the control minus two control heights; for example, 800-200-2*40=520,
                // so the list is capped at 520.
                maxHeight = _screenHeight - screenPoint.y - 2 * Height;

                _scroll.HeightRequest = Math.Min(maxHeight, _stack.HeightRequest);
                _shadowGrid.TranslationY = screenPoint.y + Height;
            }
            else
            {
                // When the list opens upward, it is scrolled to its end so the rows nearest the
                // control are visible, and its bottom edge sits at the control's top.
                await _scroll.ScrollToAsync(_stack.Children.Last(), ScrollToPosition.End, false);

                maxHeight = screenPoint.y;

                _scroll.HeightRequest = Math.Min(maxHeight, _stack.HeightRequest);
                _shadowGrid.TranslationY = screenPoint.y - _scroll.HeightRequest;
            }

            _shadowGrid.WidthRequest = Width;
            _shadowGrid.HeightRequest = _scroll.HeightRequest;
            _shadowGrid.Opacity = 0;
            _scroll.IsVisible = true;
            _shadowGrid.IsVisible = true;
            // Scrolling is enabled only when the rows exceed the available height.
            _scroll.Scrollable = _stack.HeightRequest > maxHeight;
            await _shadowGrid.FadeTo(1, 150);
            RaiseChild(_scroll);
        }

        /// <summary>
        /// Uses CompareTo, so any key comparing equal to the placeholder is excluded.
        /// </summary>
        private bool IsSelectable(TValue value)
        {
            return value.CompareTo(NoSelectableValue) != 0;
        }

        /// <summary>
        /// The handlers are removed first, even when the list is not shown. The box is hidden at
        /// once, while the rows are cleared, ValueChanged is raised (skipped for a background
        /// touch) and the flags are reset only after the 150 ms fade completes.
        /// </summary>
        private void Hide(bool isBackgroundTouch = false)
        {
            _stackTouchEffect.TouchAction -= ItemsTouchHandler;
            _touchEffect.TouchAction -= BackgroundTouchHandler;

            if (!_shown)
                return;

            // To many taps break hide/show UI behavior. We break tap after first valid.
            if (_stack.AnimationIsRunning(HideAnimation))
                return;

            SetParentScrollScrollable(true);

            // The animation value runs from 0 to 1, which maps to opacity 1 down to 0.
            var animation = new Animation(obj => _shadowGrid.Opacity = 1 - obj);

            _shadowGrid.Animate(HideAnimation, animation, 16, 150, Easing.Linear, (f, b) =>
            {
                _shadowGrid.IsVisible = false;
                _stack.Children.Clear();

                if (!isBackgroundTouch && (_userChangedValue || Value.Equals(AlwaysSelectableValue)))
                {
                    ValueChanged?.Invoke();
                }
                else
                {
                    Debugger.Break();
                }

                _shown = false;
                _userChangedValue = false;
            });

            _box.IsVisible = false;
        }

        /// <summary>
        /// Detaches the shared overlay grid from the page when its parent is a Grid.
        /// </summary>
        public void RemoveFromParent()
        {
            (_shadowGrid?.Parent as Grid)?.Children.Remove(_shadowGrid);
        }

        /// <summary>
        /// Needs Data and a positive page height. It creates a new view for each selectable entry,
        /// highlights the current Value with AccentColor and sizes each row to match the control.
        /// </summary>
        private void BuildLayout()
        {
            if (Data == null)
                return;

            if (_screenHeight <= 0)
                return;

            _stack.Children.Clear();

            if (_views == null)
                _views = new Dictionary<TView, TValue>();
            else
                _views.Clear();

            _scroll.Content = _stack;

            foreach (var pair in Data.Where(p => IsSelectable(p.Key)))
            {
                var view = GetView();
                UpdateView(view, pair.Value);
                _views.Add(view, pair.Key);

                if (pair.Key.Equals(Value))
                    view.BackgroundColor = AccentColor;

                // Rows ignore input so touches reach the stack's effect, which ItemsTouchHandler
                // hit-tests by Y position.
                view.InputTransparent = true;
                _stack.Children.Add(view);

                view.WidthRequest = Width;
                view.HeightRequest = Height;
            }
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(IsEnabled))
                Opacity = IsEnabled ? 1.0 : 0.5;
        }

        /// <summary>
        /// Walks up the Parent chain to the nearest Page and returns its size.
        /// </summary>
        private Size GetPageSize(Element element)
        {
            if (element is Page page)
                return new Size(page.Width, page.Height);

            return GetPageSize(element.Parent);
        }

        /// <summary>
        /// Records the page in the static field so InitViews can detect a change of page.
        /// </summary>
        private void AddToPage(View view)
        {
            page = GetParentElement<BasePage>(this);

            page.AddView(view);
        }

        /// <summary>
        /// Returns the element itself or its nearest ancestor of type TElement, or default when the
        /// chain ends.
        /// </summary>
        private TElement GetParentElement<TElement>(Element view) where TElement : Element
        {
            if (view == null)
                return default(TElement);

            if (!(view is TElement element))
                element = GetParentElement<TElement>(view.Parent);

            return element;
        }

        /// <summary>
        /// Pressed highlights the face and locks the outer scroll; Released or Cancelled toggles
        /// the list and restores the color. Moved is ignored.
        /// </summary>
        private void ComboBoxTouchHandler(object sender, TouchActionEventArgs args)
        {
            if (!IsEnabled)
                return;

            if (args.Type == TouchActionType.Pressed)
            {
                _currentView.BackgroundColor = AccentColor;

                SetParentScrollScrollable(false);
            }

            if (args.Type != TouchActionType.Released && args.Type != TouchActionType.Cancelled)
                return;

            if (!_shown)
                Show();
            else
                Hide();

            _currentView.BackgroundColor = Color;
        }

        /// <summary>
        /// Every touch updates _lastPoint so SelectView can detect a drag. A press starts a delayed
        /// selection, and a release hides the list only if that selection was confirmed.
        /// </summary>
        private async void ItemsTouchHandler(object sender, TouchActionEventArgs args)
        {
            if (!_shown)
                return;

            _lastPoint = args.Location;

            if (args.Type != TouchActionType.Pressed && args.Type != TouchActionType.Released) return;

            var view = _views.Keys
                .Where(v => _views[v].CompareTo(NoSelectableValue) != 0)
                .FirstOrDefault(v => v.Y < args.Location.Y && args.Location.Y < v.Y + v.Height);

            if (view == null) return;

            if (args.Type == TouchActionType.Pressed)
            {
                _itemSelected = false;
                _point = args.Location;

                SelectView(view);
            }

            // Gives SelectView's 120 ms check time to set _itemSelected before the release decides
            // whether to hide.
            await Task.Delay(150);

            if (args.Type == TouchActionType.Released && _itemSelected)
                Hide();
        }

        /// <summary>
        /// After 120 ms, a finger that has moved more than 3 units on either axis counts as a
        /// scroll; for example, a press at y 100 now at y 105 picks nothing.
        /// </summary>
        private async void SelectView(TView view)
        {
            await Task.Delay(120);

            if (Math.Abs(_point.Y - _lastPoint.Y) > 3 || Math.Abs(_point.X - _lastPoint.X) > 3)
                return;

            _itemSelected = true;

            ChangeValue(view);

            foreach (var child in _views.Keys)
            {
                child.BackgroundColor = Color;
            }

            view.BackgroundColor = AccentColor;
        }

        private void BackgroundTouchHandler(object sender, TouchActionEventArgs args)
        {
            Hide(true);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            _sizer.OnSizeAllocated();
        }

        /// <summary>
        /// Closes an open list on resize, because its position was computed in Show.
        /// </summary>
        void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
        {
            if (_shown)
            {
                Hide();
            }
        }

        double ISizeAllocatedMixinClient.Height => Height;
    }
}
