/*
 * Implements a horizontal picker that lays out the formatted items of Data in a scroll view and
 * treats the item under the fixed middle column as the selection. Side padding of half the
 * remaining width lets item i sit centered when the scroll offset equals i times the item width.
 * SetSelectedValue scrolls to that offset, and the snap and tap handlers reverse the mapping to
 * find an index. SelectionChanged fires only through SetSelectedIndex, after a scroll settles or a
 * tap. Assigning SelectedValue or typing into the middle entry only moves the view. Data needs to
 * be assigned before any selection or sizing pass reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public partial class Scroller<T> : Grid
    {
        /// <summary>
        /// This is the base snap time in milliseconds, scaled by how far the scroll stopped from
        /// the nearest item.
        /// </summary>
        private const int AnimationDuration = 350;
        private double _pickerWidth;

        public Action SelectionChanged;
        private T _selectedValue;
        private T[] _data;
        private int _previousIndex;
        private double _columnWidth;
        public event Action EntryFocused;
        public event Action EntryUnfocused;

        public double PickerWidth
        {
            get { return _pickerWidth; }
            set
            {
                _pickerWidth = value;
                UpdateLayout();
            }
        }

        /// <summary>
        /// A value of zero or less leaves PickerWidth in charge. A positive count makes
        /// UpdateLayout divide the control width by it, but assigning it does not relayout.
        /// </summary>
        public int VisibleItemsCount { get; set; } = -1;

        public T SelectedValue
        {
            get { return _selectedValue; }
            set { SetSelectedValue(value, false); }
        }

        public T[] Data
        {
            get { return _data; }
            set
            {
                _data = value;
                UpdateContent();
            }
        }

        public Color TextColor
        {
            get { return _content.TextColor; }
            set { _content.TextColor = value; }
        }

        public bool IsEntryVisible
        {
            get { return _entry.IsVisible; }
            set { _entry.IsVisible = value; }
        }

        public bool TapEnabled
        {
            get { return _content.InputTransparent; }
            set { _content.InputTransparent = !value; }
        }

        /// <summary>
        /// The base property is hidden with new, so only writes made through a Scroller reference
        /// also dim the control to 0.1 opacity.
        /// </summary>
        public new bool IsEnabled
        {
            get { return base.IsEnabled; }
            set { Opacity = value ? 1 : 0.1; base.IsEnabled = value; }
        }

        private readonly CustomScrollView _scroll;
        private readonly ScrollerContent _content;
        private readonly SelmerelEntry _entry;

        public Scroller()
        {
            IsClippedToBounds = true;
            HeightRequest = App.Sizes.StandardHeight;
            ColumnSpacing = 0;

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition(),
                new ColumnDefinition { Width = App.Sizes.StandardHeight },
                new ColumnDefinition(),
            };

            _content = new ScrollerContent();
            _scroll = new CustomScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                IsTouchesRecogniserEnabled = true,
                IsHorizontalScrollBarVisible = false,
                Content = _content
            };

            _entry = new SelmerelEntry
            {
                IsBorderVisible = false,
                Keyboard = Keyboard.Numeric,
                SelectAllOnFocus = true,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };

            _entry.Unfocused += EntryUnfocusedHandler;
            _entry.TextChanged += EntryTextChangedHandler;
            _entry.Focused += EntryFocusedHandler;

            var entrySelectorLayoutLeft = new BoxView { WidthRequest = 2, Color = App.Colors.AccentColor, HorizontalOptions = LayoutOptions.End };
            var entrySelectorLayoutRight = new BoxView { WidthRequest = 2, Color = App.Colors.AccentColor, HorizontalOptions = LayoutOptions.Start };

            Children.Add(_scroll);
            Children.Add(_entry, 1, 0);
            Children.Add(entrySelectorLayoutLeft, 1, 0);
            Children.Add(entrySelectorLayoutRight, 1, 0);

            SetColumnSpan(_scroll, 3);

            // Width is still unset here, so this only replaces the StandardHeight column width
            // with _pickerWidth, which stays 0 until a width is supplied.
            UpdateLayout();
            _scroll.SetScrollAnimationEndAction();
            _scroll.OnScrollAnimationEnded += ScrollAnimationEndedHandler;
            _scroll.OnTouchEnded += ScrollTouchEndedHandler;
            _entry.IsVisible = false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > -1 && height > -1)
            {
                UpdateLayout();
            }
        }

        private void UpdateLayout()
        {
            // Example: Width 500 with VisibleItemsCount 5 gives an item width of 100 and side
            // padding of (500 - 100) / 2 = 200. The current selection is then re-scrolled without
            // animation to suit the new width.
            if (VisibleItemsCount > 0 && Width > 0)
            {
                _pickerWidth = Width / VisibleItemsCount;
                ColumnDefinitions[1].Width = new GridLength(_pickerWidth, GridUnitType.Absolute);
                SetSelectedValue(SelectedValue, false);
            }

            ColumnDefinitions[1].Width = new GridLength(_pickerWidth, GridUnitType.Absolute);
            _content.ItemWidth = _pickerWidth;

            if (Width <= 0)
                return;

            _columnWidth = (Width - _pickerWidth) / 2;
            _content.ItemPadding = _columnWidth;
        }

        private void UpdateContent()
        {
            // Every label is rebuilt through the virtual FormatString, and the current selection
            // is not reapplied.
            var values = new List<string>();
            foreach (var item in _data)
            {
                var formatted = FormatString(item);
                values.Add(formatted);
            }
            _content.Items = values.ToArray();
        }

        private async void ScrollAnimationEndedHandler()
        {
            // Snaps to the nearest item and scales the snap time by the distance left. With width
            // 100 and ScrollX 230, the index is 2, the target 200 and the factor 30 * 2.4 / 100 =
            // 0.72, giving 252 ms. An exact stop gives an infinite ratio whose reciprocal is 0.
            var index = (int)Math.Round(_scroll.ScrollX / _pickerWidth);
            var downValue = index * _pickerWidth;
            var touchedValue = _pickerWidth / 2.4f / Math.Abs(_scroll.ScrollX - downValue);
            var touchedIndex = 1 / touchedValue;
            await _scroll.ScrollTo(downValue, 0, (int)(AnimationDuration * touchedIndex));
            Device.BeginInvokeOnMainThread(() => SetSelectedIndex(index));
        }

        private void ScrollTouchEndedHandler()
        {
            if (!_scroll.IsTap)
                return;

            // Maps the touch point to an item. With ScrollX 0, padding 200 and width 100, a tap at
            // X 350 gives ceil(1.5) - 1 = 1. A tap at X 150 gives ceil(-0.5) - 1 = -1, which is
            // clamped to 0.
            var index = (int)Math.Ceiling((_scroll.ScrollX + _scroll.EndPoint.X - _columnWidth) / _content.ItemWidth) - 1;
            index = Math.Min(Math.Max(0, index), _content.Items.Length - 1);
            SetSelectedIndex(index);
        }

        private void EntryFocusedHandler(object sender, FocusEventArgs e)
        {
            _scroll.Scrollable = false;
            _entry.BackgroundColor = EntryBackgroundColor;
            _entry.Text = FormatEntryText(SelectedValue);
            _entry.SelectAll();
            EntryFocused?.Invoke();
        }

        private void EntryTextChangedHandler(object sender, TextChangedEventArgs e)
        {
        }

        private void EntryUnfocusedHandler(object sender, FocusEventArgs e)
        {
            // The text is read before the entry is cleared, then parsed by OnEntryUnfocused;
            // EntryUnfocused fires last.
            var text = _entry.Text;
            _entry.Text = string.Empty;
            _entry.BackgroundColor = Color.Transparent;
            _scroll.Scrollable = true;
            OnEntryUnfocused(text);
            EntryUnfocused?.Invoke();
        }

        protected virtual void OnEntryUnfocused(string text)
        {
            // The parsed value is taken only if it is an element of Data, and assigning it does
            // not raise SelectionChanged.
            var val = ParseEntryText(text);
            var index = Array.IndexOf(Data, val);
            if (index >= 0 && index < Data.Length)
                SelectedValue = val;
        }

        private void SetSelectedIndex(int index)
        {
            if (index >= _data.Length)
            {
                index = _data.Length - 1;
            }
            if (index < 0)
            {
                index = 0;
            }

            SelectedValue = _data[index];
            SelectionChanged?.Invoke();
        }

        private async void SetSelectedValue(T value, bool animate = true)
        {
            if (_data.Length == 0)
                return;
            // Values not in Data are ignored, which keeps the previous selection and scroll
            // position.
            if (!_data.Contains(value))
                return;
            var index = Array.IndexOf(_data, value);
            _selectedValue = _data[index];
            var scrollX = index * _pickerWidth;
               
            // Because of the side padding, index times the item width centers the item. The scroll
            // runs on the main thread, and callers continue before it finishes.
            await Device.InvokeOnMainThreadAsync(() => _scroll.ScrollToAsync(scrollX, 0, animate));
        }

        protected virtual string FormatString(T value)
        {
            return value.ToString();
        }

        protected virtual string FormatEntryText(T value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Returns default(T), so without an override the entry can only select an element equal to
        /// default(T).
        /// </summary>
        protected virtual T ParseEntryText(string text)
        {
            return default(T);
        }
    }
}
