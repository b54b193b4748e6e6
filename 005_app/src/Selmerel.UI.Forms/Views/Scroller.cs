/*
 * Builds a horizontal snapping picker for values of T, with the chosen item centered in a middle
 * column framed by accent bars and an optional underline. Assigning Data turns each value into a
 * ScrollerItem carrying the value and its display text, and item labels bind to those. Layout
 * derives the middle column width from the control width and VisibleItemsCount, sizes every item
 * to match, and scrolls back to the current value. A value is selected by tapping an item, by
 * setting SelectedValue, or by typing into a numeric entry over the middle column, whose text goes
 * through virtual format and parse hooks that subclasses override.
 */
using JaldaLin;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;
namespace JaldaLin
{
    public class ScrollerItem<T>
    {
        public T Value { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// Each item label keeps its underlying value in Value, so the shared tap handler can read
    /// which value was tapped from the sender.
    /// </summary>
    public class ScrollerLabel<T> : SelmerelLabel
    {
        public T Value
        {
            get => (T)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(
                "Value",
                typeof(T),
                typeof(Scroller<T>),
                default(T),
                BindingMode.OneWay);
    }

    public class Scroller<T> : Grid
    {
        private double _pickerWidth;
        /// <summary>
        /// Raised only when the tapped item is already the selected one; tapping any other item
        /// changes the selection and scrolls without raising it.
        /// </summary>
        public Action SelectionChanged;
        private T _selectedValue;
        private T[] _data;

        private readonly CollectionView _scrollContent;
        private readonly SelmerelEntry _entry;

        /// <summary>
        /// Width of the middle column and of every item. A value set here lasts only while
        /// VisibleItemsCount is not positive or the control has no width yet; otherwise
        /// UpdateLayout overwrites it with Width / VisibleItemsCount.
        /// </summary>
        public double PickerWidth {
            get => _pickerWidth;
            set
            {
                _pickerWidth = value;
                UpdateLayout();
            }
        }

        /// <summary>
        /// -1 means no count, so UpdateLayout keeps PickerWidth as the item width instead of
        /// deriving it from the control width.
        /// </summary>
        public int VisibleItemsCount { get; set; } = -1;

        public T SelectedValue
        {
            get => _selectedValue;
            // A value set here scrolls without animation, and a value not in Data is ignored,
            // leaving the old selection.
            set => SetSelectedValue(value, false);
        }

        public T[] Data
        {
            get => _data;
            set
            {
                // Only rebuilds the item source; the selection is not reapplied, so scrolling to
                // it waits for the next SelectedValue assignment or layout pass.
                _data = value;
                UpdateContent();
            }
        }

        public double ItemWidth
        {
            get => (double)GetValue(ItemWidthProperty);
            set => SetValue(ItemWidthProperty, value);
        }

        public bool HasUnderline
        {
            get => (bool)GetValue(HasUnderlineProperty);
            set => SetValue(HasUnderlineProperty, value);
        }

        public Color TextColor { get; set; } = SelmerelColors.White;

        public bool IsEntryVisible
        {
            get => _entry.IsVisible;
            set => _entry.IsVisible = value;
        }

        public bool TapEnabled { get; set; }

        /// <summary>
        /// This hides the inherited property, so the dimming to 0.1 opacity happens only when
        /// IsEnabled is set through a Scroller-typed reference.
        /// </summary>
        public new bool IsEnabled
        {
            get => base.IsEnabled;
            set
            {
                Opacity = value ? 1.0 : 0.1;
                base.IsEnabled = value;
            }
        }

        public static readonly BindableProperty ItemWidthProperty =
            BindableProperty.Create(
                nameof(ItemWidth),
                typeof(double),
                typeof(Scroller<T>),
                0.0,
                BindingMode.OneWay);

        public static readonly BindableProperty HasUnderlineProperty =
            BindableProperty.Create(
                nameof(HasUnderline),
                typeof(bool),
                typeof(Scroller<T>),
                false,
                BindingMode.OneWay);

        public Color EntryBackgroundColor { get; set; }

        public event Action EntryFocused;
        public event Action EntryUnfocused;

        public Scroller()
        {
            IsClippedToBounds = true;
            HeightRequest = SelmerelSizes.StandardHeight;
            ColumnSpacing = 0;

            // The list spans all three columns, while the entry, bars and underline sit in the
            // middle one, whose width UpdateLayout later replaces.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = SelmerelSizes.StandardHeight },
                new ColumnDefinition { Width = GridLength.Star },
            };

            // A single recognizer is shared by every templated label, so the handler identifies
            // the tapped item from its sender.
            TapGestureRecognizer tap = new TapGestureRecognizer();

            tap.Tapped += OnItemTapHandler;

            // Mandatory center snap points make scrolling settle with an item centered, which
            // lines it up with the middle column.
            _scrollContent = new CollectionView()
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    ItemSpacing = 0,
                    SnapPointsAlignment = SnapPointsAlignment.Center,
                    SnapPointsType = SnapPointsType.Mandatory,
                },
                ItemTemplate = new DataTemplate(() =>
                {
                    // Width is bound to this scroller's ItemWidth, so every label resizes with the
                    // middle column whenever UpdateLayout sets it.
                    var label = new ScrollerLabel<T>
                    {
                        HeightRequest = SelmerelSizes.StandardHeight,
                        GestureRecognizers = { tap },
                        TextColor = TextColor,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.Center,
                    }
                    .Bind(Label.TextProperty, "Text")
                    .Bind(ScrollerLabel<T>.ValueProperty, "Value")
                    .Bind(
                        VisualElement.WidthRequestProperty,
                        nameof(ItemWidth),
                        source: this);

                    return label;
                })
            };

            // The numeric entry is overlaid on the middle column and is shown only through
            // IsEntryVisible.
            _entry = new SelmerelEntry
            {
                Keyboard = Keyboard.Numeric,
                SelectAllOnFocus = true,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = SelmerelColors.Transparent,
            };
            _entry.Unfocused += EntryUnfocusedHandler;
            _entry.TextChanged += EntryTextChangedHandler;
            _entry.Focused += EntryFocusedHandler;

            // Two 2-unit accent bars sit at the edges of the middle column to mark the selection
            // window. They are input-transparent so taps reach the list beneath.
            var leftIndicatorView = new BoxView
            {
                InputTransparent = true,
                WidthRequest = 2,
                Color = SelmerelColors.AccentColor,
                HorizontalOptions = LayoutOptions.End,
            };

            var rightIndicatorView = new BoxView
            {
                InputTransparent = true,
                WidthRequest = 2,
                Color = SelmerelColors.AccentColor,
                HorizontalOptions = LayoutOptions.Start
            };

            var underlineView = new BoxView
            {
                InputTransparent = true,
                HeightRequest = 10,
                Color = SelmerelColors.DarkGrayColor,
                Margin = new Thickness(2, 0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
            }.Bind(VisualElement.IsVisibleProperty, nameof(HasUnderline), source: this);

            // The list is added first so that the middle-column overlays draw above it.
            Children.Add(_scrollContent);
            this.Children_Add(_entry, row: 0, column: 1);
            this.Children_Add(leftIndicatorView, row: 0, column: 1);
            this.Children_Add(rightIndicatorView, row: 0, column: 1);
            this.Children_Add(underlineView, row: 0, column: 1);
            SetColumnSpan(_scrollContent, 3);
            UpdateLayout();

            _entry.IsVisible = false;
        }

        /// <summary>
        /// Does nothing unless TapEnabled is set. After a 100 ms delay, tapping the selected item
        /// raises SelectionChanged, while tapping any other item selects it and scrolls there with
        /// animation.
        /// </summary>
        private async void OnItemTapHandler(object sender, EventArgs e)
        {
            if (!TapEnabled)
            {
                return;
            }
            await Task.Delay(100);

            if (!(sender is ScrollerLabel<T> label))
            {
                Debugger.Break();
                return;
            }
            if (label.Value.Equals(SelectedValue))
            {
                SelectionChanged?.Invoke();
            }
            else
            {
                SetSelectedValue(label.Value);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Skips the -1 sizes reported before a real size is allocated.
            if (width > -1 && height > -1)
            {
                UpdateLayout();
            }
        }

        /// <summary>
        /// With a positive VisibleItemsCount and a measured width, the middle column becomes Width
        /// / VisibleItemsCount: for a width of 500 and 5 items, that is 100. Otherwise the existing
        /// _pickerWidth is reused. Either way, ItemWidth follows the middle column.
        /// </summary>
        private void UpdateLayout()
        {
            if (VisibleItemsCount > 0 && Width > 0)
            {
                _pickerWidth = Width / VisibleItemsCount;

                ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                ColumnDefinitions[1].Width = new GridLength(_pickerWidth);
                ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);

                Console.WriteLine($"HorizontalPadding: {Width / 2}");

                // The header and footer pad both ends of the list so the first and last items can
                // reach the center. The count is halved and rounded away from zero before it is
                // multiplied, so 5 items give 3 × StandardHeight.
                double centerWidth = Math.Round(VisibleItemsCount / 2.0, MidpointRounding.AwayFromZero) * SelmerelSizes.StandardHeight;
                _scrollContent.Header = new ContentView
                {
                    WidthRequest = centerWidth,
                };
                _scrollContent.Footer = new ContentView
                {
                    WidthRequest = centerWidth,
                };

                // Scrolls to the current value again, with animation, after the geometry changes.
                SetSelectedValue(SelectedValue);
            }

            ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            ColumnDefinitions[1].Width = new GridLength(_pickerWidth);
            ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);

            ItemWidth = _pickerWidth;
        }

        private void UpdateContent()
        {
            // Text is computed once per value through FormatString, so items show what the
            // override returned when Data was assigned.
            List<ScrollerItem<T>> listSource = new List<ScrollerItem<T>>();
            foreach(var value in _data)
            {
                ScrollerItem<T> item = new ScrollerItem<T>
                {
                    Value = value,
                    Text = FormatString(value),
                };
                listSource.Add(item);
            }
            _scrollContent.ItemsSource = listSource;
        }

        private void EntryFocusedHandler(object sender, FocusEventArgs e)
        {
            // While the entry has focus, the list is disabled and the entry holds the current
            // value, fully selected so the first keystroke replaces it.
            _scrollContent.IsEnabled = false;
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
            // The text is captured before the entry is cleared and the list re-enabled, so the
            // entry ends up blank whatever the parse result.
            var textValue = _entry.Text;
            _entry.Text = string.Empty;
            _entry.BackgroundColor = SelmerelColors.Transparent;
            _scrollContent.IsEnabled = true;
            OnEntryUnfocused(textValue);
            EntryUnfocused?.Invoke();
        }

        /// <summary>
        /// Selects the parsed value only if Data contains it. With the base ParseEntryText, which
        /// returns default(T), that happens only when Data holds the default value.
        /// </summary>
        protected virtual void OnEntryUnfocused(string text)
        {
            var value = ParseEntryText(text);
            int index = Array.IndexOf(Data, value);
            if (index < 0 || index >= Data.Length)
            {
                return;
            }
            SelectedValue = value;
        }

        /// <summary>
        /// Stores the first matching element of _data at once, so SelectedValue reads the new value
        /// immediately. It then waits 200 ms and scrolls that index to the center on the main
        /// thread. Empty data, or a value not in _data, leaves the selection unchanged.
        /// </summary>
        private async Task SetSelectedValue(T value, bool animate = true)
        {
            if (_data.Length == 0)
            {
                return;
            }
            if (!_data.Contains(value))
            {
                return;
            }
            int index = Array.IndexOf(_data, value);
            _selectedValue = _data[index];
            await Task.Delay(200);
            SelmerelMainThread.BeginInvokeOnMainThread( () =>
            _scrollContent.ScrollTo(index, position: ScrollToPosition.Center, animate: animate));
        }

        /// <summary>
        /// Gives the display text for list items; subclasses override it to change formatting.
        /// </summary>
        protected virtual string FormatString(T value)
        {
            return ((object)value).ToString();
        }

        protected virtual string FormatEntryText(T value)
        {
            return ((object)value).ToString();
        }

        /// <summary>
        /// Subclasses override this to turn typed text into a T; this base version ignores the
        /// text.
        /// </summary>
        protected virtual T ParseEntryText(string text)
        {
            return default(T);
        }
    }
}
