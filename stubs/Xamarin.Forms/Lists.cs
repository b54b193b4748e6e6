// Stand-in for Xamarin.Forms item views: DataTemplate, cells, ListView, CollectionView, TableView, BindableLayout.
// Items are made from the template with the item as BindingContext; the screen taps or selects them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        private readonly Func<object> _create;
        public Type Type { get; }
        public DataTemplate(Type type) { Type = type; _create = () => Activator.CreateInstance(type); }
        public DataTemplate(Func<object> loadTemplate) { _create = loadTemplate; }
        public object CreateContent() => _create();
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        protected DataTemplateSelector() : base(() => null) { }
        public DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container);
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    internal static class Templates
    {
        public static object Create(DataTemplate template, object item, BindableObject container)
        {
            while (template is DataTemplateSelector s)
                template = s.SelectTemplate(item, container);
            var content = template?.CreateContent();
            if (content is BindableObject b)
                b.BindingContext = item;
            return content;
        }
    }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;
        public event EventHandler Tapped;
        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
        public void SendTapped() { if (IsEnabled) OnTapped(); }
    }

    public class ViewCell : Cell
    {
        private View _view;
        public View View
        {
            get => _view;
            set { RemoveLogicalChild(_view); _view = value; AddLogicalChild(value); }
        }
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextCell));
        public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(TextCell));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
        public Color TextColor { get; set; }
        public Color DetailColor { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        protected override void OnTapped()
        {
            base.OnTapped();
            if (Command?.CanExecute(CommandParameter) == true)
                Command.Execute(CommandParameter);
        }
    }

    public class ImageCell : TextCell
    {
        public ImageSource ImageSource { get; set; }
    }

    public abstract class ItemsViewBase : View
    {
        private INotifyCollectionChanged _observed;
        private List<object> _realized;

        internal abstract DataTemplate Template { get; }

        internal void ItemsSourceChanged(IEnumerable source)
        {
            if (_observed != null) _observed.CollectionChanged -= OnCollectionChanged;
            _observed = source as INotifyCollectionChanged;
            if (_observed != null) _observed.CollectionChanged += OnCollectionChanged;
            OnCollectionChanged(null, null);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_realized != null)
                foreach (var r in _realized.OfType<Element>())
                    RemoveLogicalChild(r);
            _realized = null;
        }

        internal abstract IEnumerable Source { get; }

        // The templated content of each item, made when first asked for.
        internal List<object> Realized
        {
            get
            {
                if (_realized == null)
                {
                    _realized = new List<object>();
                    foreach (var item in Source?.Cast<object>().ToList() ?? new List<object>())
                    {
                        var content = Template != null ? Templates.Create(Template, item, this) : new TextCell { Text = item?.ToString(), BindingContext = item };
                        if (content is Element el)
                        {
                            AddLogicalChild(el);
                            el.BindingContext = item;
                        }
                        _realized.Add(content);
                    }
                }
                return _realized;
            }
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
    }

    public class ListView : ItemsViewBase
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).ItemsSourceChanged((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).ItemsSourceChanged(((ListView)b).ItemsSource));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));

        public ListView() { }
        public ListView(ListViewCachingStrategy cachingStrategy) { CachingStrategy = cachingStrategy; }

        public ListViewCachingStrategy CachingStrategy { get; }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get; set; } = ListViewSelectionMode.Single;
        public Color SeparatorColor { get; set; }
        public SeparatorVisibility SeparatorVisibility { get; set; }
        public int RowHeight { get; set; } = -1;
        public bool HasUnevenRows { get; set; }
        public bool IsGroupingEnabled { get; set; }
        public object Header { get; set; }
        public object Footer { get; set; }

        internal override DataTemplate Template => ItemTemplate;
        internal override IEnumerable Source => ItemsSource;

        public IReadOnlyList<Cell> TemplatedItems => Realized.OfType<Cell>().ToList();

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ScrolledEventArgs> Scrolled;

        private int IndexOf(object item) => item == null ? -1 : ItemsSource?.Cast<object>().ToList().IndexOf(item) ?? -1;

        // The screen taps a row: the cell's Tapped, the selection (when selectable) and ItemTapped.
        public void SendItemTapped(object item)
        {
            if (!IsEnabled)
                return;
            int index = IndexOf(item);
            if (index >= 0 && index < Realized.Count && Realized[index] is Cell cell)
                cell.SendTapped();
            if (SelectionMode != ListViewSelectionMode.None)
                SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        public void ScrollTo(object item, ScrollToPosition position, bool animated) =>
            Scrolled?.Invoke(this, new ScrolledEventArgs(0, Math.Max(0, IndexOf(item)) * Math.Max(RowHeight, 0)));
    }

    public interface IItemsLayout { }

    public class LinearItemsLayout : IItemsLayout
    {
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public LinearItemsLayout(ItemsLayoutOrientation orientation) { Orientation = orientation; }
        public ItemsLayoutOrientation Orientation { get; }
        public double ItemSpacing { get; set; }
        public SnapPointsAlignment SnapPointsAlignment { get; set; }
        public SnapPointsType SnapPointsType { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
        public SelectionChangedEventArgs(IReadOnlyList<object> previous, IReadOnlyList<object> current) { PreviousSelection = previous; CurrentSelection = current; }
    }

    public class ItemsViewScrolledEventArgs : EventArgs
    {
        public int FirstVisibleItemIndex { get; set; }
        public int CenterItemIndex { get; set; }
        public int LastVisibleItemIndex { get; set; }
    }

    public class ItemsView : ItemsViewBase
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).ItemsSourceChanged((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).ItemsSourceChanged(((ItemsView)b).ItemsSource));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }

        internal override DataTemplate Template => ItemTemplate;
        internal override IEnumerable Source => ItemsSource;

        // The views made from the template, one per item, for the screen.
        public IReadOnlyList<object> ItemViews => Realized;

        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;

        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) =>
            Scrolled?.Invoke(this, new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = index, CenterItemIndex = index, LastVisibleItemIndex = index });

        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) =>
            ScrollTo(ItemsSource?.Cast<object>().ToList().IndexOf(item) ?? -1, -1, position, animate);
    }

    public class StructuredItemsView : ItemsView
    {
        public object Header { get; set; }
        public object Footer { get; set; }
        public IItemsLayout ItemsLayout { get; set; } = LinearItemsLayout.Vertical;
    }

    public class SelectableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SelectableItemsView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SelectableItemsView)b).SelectionChanged?.Invoke(b, new SelectionChangedEventArgs(
                o == null ? new object[0] : new[] { o }, n == null ? new object[0] : new[] { n })));

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList<object> SelectedItems { get; set; } = new List<object>();
        public SelectionMode SelectionMode { get; set; }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }

    public class CollectionView : SelectableItemsView
    {
    }

    public class TableSection : List<Cell>
    {
        public string Title { get; set; }
        public TableSection() { }
        public TableSection(string title) { Title = title; }
        public void Add(IEnumerable<Cell> cells) => AddRange(cells);
    }

    public class TableRoot : List<TableSection>
    {
        public string Title { get; set; }
        public TableRoot() { }
        public TableRoot(string title) { Title = title; }
    }

    public class TableView : View
    {
        private TableRoot _root;
        public TableRoot Root
        {
            get => _root;
            set
            {
                foreach (var cell in _root?.SelectMany(s => s) ?? Enumerable.Empty<Cell>())
                    RemoveLogicalChild(cell);
                _root = value;
                foreach (var cell in value?.SelectMany(s => s) ?? Enumerable.Empty<Cell>())
                    AddLogicalChild(cell);
            }
        }
        public bool HasUnevenRows { get; set; }
        public int RowHeight { get; set; } = -1;
    }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Fill((Layout<View>)b, o as IEnumerable, n as IEnumerable));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Fill((Layout<View>)b, null, GetItemsSource(b)));

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);

        private static readonly Dictionary<Layout<View>, NotifyCollectionChangedEventHandler> Handlers = new Dictionary<Layout<View>, NotifyCollectionChangedEventHandler>();

        // Makes one child per item and redoes them when the collection changes.
        private static void Fill(Layout<View> layout, IEnumerable oldSource, IEnumerable source)
        {
            lock (Handlers)
            {
                if (oldSource is INotifyCollectionChanged oldN && Handlers.TryGetValue(layout, out var h))
                {
                    oldN.CollectionChanged -= h;
                    Handlers.Remove(layout);
                }
                if (source is INotifyCollectionChanged n && !Handlers.ContainsKey(layout))
                {
                    NotifyCollectionChangedEventHandler handler = (s, e) => Fill(layout, null, GetItemsSource(layout));
                    Handlers[layout] = handler;
                    n.CollectionChanged += handler;
                }
            }
            layout.Children.Clear();
            if (source == null)
                return;
            var template = GetItemTemplate(layout);
            foreach (var item in source.Cast<object>().ToList())
            {
                var content = template != null ? Templates.Create(template, item, layout) : new Label { Text = item?.ToString() };
                var view = content as View ?? (content as ViewCell)?.View;
                if (view != null)
                {
                    view.BindingContext = item;
                    layout.Children.Add(view);
                }
            }
        }
    }
}
