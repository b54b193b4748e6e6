// Stand-in for Xamarin.Forms layouts: Layout, Layout<T>, ContentView, Frame, ScrollView, StackLayout, Grid, AbsoluteLayout.
// Children get plain bounds from requested sizes, grid definitions and the space left; nothing is measured natively.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness),
            propertyChanged: (b, o, n) => ((Layout)b).ArrangeChildren());
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout), false);
        public static readonly BindableProperty CascadeInputTransparentProperty = BindableProperty.Create(nameof(CascadeInputTransparent), typeof(bool), typeof(Layout), true);

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
        public bool CascadeInputTransparent { get => (bool)GetValue(CascadeInputTransparentProperty); set => SetValue(CascadeInputTransparentProperty, value); }

        public event EventHandler LayoutChanged;

        public IReadOnlyList<Element> Children => LogicalChildren;

        internal override void ArrangeCore()
        {
            if (Width < 0 || Height < 0)
                return;
            var p = Padding;
            LayoutChildren(p.Left, p.Top, Math.Max(0, Width - p.HorizontalThickness), Math.Max(0, Height - p.VerticalThickness));
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var child in LogicalChildren.OfType<View>())
                LayoutChildIntoBoundingRegion(child, new Rect(x, y, width, height));
        }

        public void ForceLayout() => ArrangeChildren();

        protected void UpdateChildrenLayout() => ArrangeChildren();

        // Places a child in a region: its margin, its requested size and its alignment.
        public static void LayoutChildIntoBoundingRegion(VisualElement child, Rect region)
        {
            if (child is View v)
            {
                var m = v.Margin;
                region = new Rect(region.X + m.Left, region.Y + m.Top, Math.Max(0, region.Width - m.HorizontalThickness), Math.Max(0, region.Height - m.VerticalThickness));
                double w = v.HorizontalOptions.Alignment == LayoutAlignment.Fill || v.WidthRequest < 0 ? region.Width : Math.Min(region.Width, v.WidthRequest);
                double h = v.VerticalOptions.Alignment == LayoutAlignment.Fill || v.HeightRequest < 0 ? region.Height : Math.Min(region.Height, v.HeightRequest);
                if (v.VerticalOptions.Alignment != LayoutAlignment.Fill && v.HeightRequest < 0 && v is Layout && v.Measure(region.Width, region.Height).Request.Height > 0)
                    h = Math.Min(region.Height, v.Measure(region.Width, region.Height).Request.Height); // a layout that is not stretched takes the height it measures
                double x = region.X + Offset(v.HorizontalOptions.Alignment, region.Width - w);
                double y = region.Y + Offset(v.VerticalOptions.Alignment, region.Height - h);
                region = new Rect(x, y, w, h);
            }
            child.Layout(region);
        }

        private static double Offset(LayoutAlignment a, double free) => a == LayoutAlignment.Center ? free / 2 : a == LayoutAlignment.End ? free : 0;

        internal static double RequestOf(View v, bool width)
        {
            var r = width ? v.WidthRequest : v.HeightRequest;
            if (r >= 0)
                return r;
            var s = v.Measure(double.PositiveInfinity, double.PositiveInfinity).Request;
            return width ? s.Width : s.Height;
        }

        public virtual void RaiseChild(View view) => MoveLogicalChild(view, true);
        public virtual void LowerChild(View view) => MoveLogicalChild(view, false);
    }

    public class ElementCollection<T> : Collection<T> where T : Element
    {
        private readonly Element _owner;
        internal ElementCollection(Element owner) { _owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _owner.AddLogicalChild(item);
            (_owner as VisualElement)?.ArrangeChildren();
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _owner.RemoveLogicalChild(item);
            (_owner as VisualElement)?.ArrangeChildren();
        }

        protected override void SetItem(int index, T item)
        {
            _owner.RemoveLogicalChild(this[index]);
            base.SetItem(index, item);
            _owner.AddLogicalChild(item);
        }

        protected override void ClearItems()
        {
            var old = this.ToList();
            base.ClearItems();
            foreach (var item in old)
                _owner.RemoveLogicalChild(item);
        }

        internal void MoveToEnd(T item, bool end)
        {
            if (Items.Remove(item))
            {
                if (end) Items.Add(item);
                else Items.Insert(0, item);
            }
        }
    }

    public abstract class Layout<T> : Layout where T : View
    {
        private ElementCollection<T> _children;

        public new IList<T> Children => InternalChildren;

        internal ElementCollection<T> InternalChildren => _children ??= CreateChildren();

        internal virtual ElementCollection<T> CreateChildren() => new ElementCollection<T>(this);

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is T t) OnAdded(t);
        }

        protected override void OnChildRemoved(Element child)
        {
            base.OnChildRemoved(child);
            if (child is T t) OnRemoved(t);
        }

        protected virtual void OnAdded(T view) { }
        protected virtual void OnRemoved(T view) { }

        public override void RaiseChild(View view)
        {
            base.RaiseChild(view);
            if (view is T t) InternalChildren.MoveToEnd(t, true);
        }

        public override void LowerChild(View view)
        {
            base.LowerChild(view);
            if (view is T t) InternalChildren.MoveToEnd(t, false);
        }
    }

    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) =>
            {
                var self = (ContentView)b;
                self.RemoveLogicalChild(o as Element);
                self.AddLogicalChild(n as Element);
                self.ArrangeChildren();
            });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var own = base.OnMeasure(widthConstraint, heightConstraint).Request;
            if (Content == null || (WidthRequest >= 0 && HeightRequest >= 0))
                return new SizeRequest(own);
            var p = Padding;
            var w = WidthRequest >= 0 ? WidthRequest : RequestOf(Content, true) + p.HorizontalThickness + Content.Margin.HorizontalThickness;
            var h = HeightRequest >= 0 ? HeightRequest : RequestOf(Content, false) + p.VerticalThickness + Content.Margin.VerticalThickness;
            return new SizeRequest(new Size(w, h));
        }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);

        public Frame() { Padding = new Thickness(20); }

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public double ScrollX { get; }
        public double ScrollY { get; }
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
    }

    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) =>
            {
                var self = (ScrollView)b;
                self.RemoveLogicalChild(o as Element);
                self.AddLogicalChild(n as Element);
                self.ArrangeChildren();
            });
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ScrollView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ScrollView), ScrollBarVisibility.Default);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }
        public Size ContentSize => Content == null ? Size.Zero : new Size(Content.Width, Content.Height);

        public event EventHandler<ScrolledEventArgs> Scrolled;

        // It asks for the size its content asks for (the platform scrolls what does not fit).
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) => Content == null ? base.OnMeasure(widthConstraint, heightConstraint)
            : new SizeRequest(new Size(WidthRequest >= 0 ? WidthRequest : RequestOf(Content, true) + Padding.HorizontalThickness, HeightRequest >= 0 ? HeightRequest : RequestOf(Content, false) + Padding.VerticalThickness));

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Content == null)
                return;
            bool horizontal = Orientation == ScrollOrientation.Horizontal || Orientation == ScrollOrientation.Both;
            bool vertical = Orientation != ScrollOrientation.Horizontal && Orientation != ScrollOrientation.Neither;
            double w = horizontal ? Math.Max(width, RequestOf(Content, true)) : width;
            double h = vertical ? Math.Max(height, RequestOf(Content, false)) : height;
            LayoutChildIntoBoundingRegion(Content, new Rect(x, y, w, h));
        }

        public Task ScrollToAsync(double x, double y, bool animated)
        {
            if (x == ScrollX && y == ScrollY) // the platform reports no scroll when the position stays
                return Task.CompletedTask;
            ScrollX = x;
            ScrollY = y;
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
            return Task.CompletedTask;
        }

        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
        {
            var v = element as VisualElement;
            double x = 0, y = 0;
            for (var e = v; e != null && e != this; e = e.Parent as VisualElement)
            {
                x += e.X;
                y += e.Y;
            }
            if (v != null && position != ScrollToPosition.Start && position != ScrollToPosition.MakeVisible) // Center or End of the viewport
            {
                x -= (Width - v.Width) / (position == ScrollToPosition.Center ? 2 : 1);
                y -= (Height - v.Height) / (position == ScrollToPosition.Center ? 2 : 1);
            }
            return ScrollToAsync(Orientation == ScrollOrientation.Horizontal ? x : ScrollX, Orientation == ScrollOrientation.Horizontal ? ScrollY : y, animated);
        }
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6.0);

        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            bool horizontal = Orientation == StackOrientation.Horizontal;
            var kids = Children.Where(c => c.IsVisible).ToList();
            if (kids.Count == 0)
                return;
            var sizes = kids.Select(c => horizontal ? (c.WidthRequest >= 0 ? c.WidthRequest + c.Margin.HorizontalThickness : -1) : (c.HeightRequest >= 0 ? c.HeightRequest + c.Margin.VerticalThickness : -1)).ToList();
            double used = sizes.Where(s => s >= 0).Sum() + Spacing * (kids.Count - 1);
            int open = sizes.Count(s => s < 0);
            double share = open == 0 ? 0 : Math.Max(0, ((horizontal ? width : height) - used) / open);
            double pos = horizontal ? x : y;
            for (int i = 0; i < kids.Count; i++)
            {
                double s = sizes[i] >= 0 ? sizes[i] : share;
                LayoutChildIntoBoundingRegion(kids[i], horizontal ? new Rect(pos, y, s, height) : new Rect(x, pos, width, s));
                pos += s + Spacing;
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            bool horizontal = Orientation == StackOrientation.Horizontal;
            var kids = Children.Where(c => c.IsVisible).ToList();
            double along = kids.Sum(c => RequestOf(c, horizontal) + (horizontal ? c.Margin.HorizontalThickness : c.Margin.VerticalThickness)) + Spacing * Math.Max(0, kids.Count - 1);
            double across = kids.Count == 0 ? 0 : kids.Max(c => RequestOf(c, !horizontal));
            var p = Padding;
            double w = WidthRequest >= 0 ? WidthRequest : (horizontal ? along : across) + p.HorizontalThickness;
            double h = HeightRequest >= 0 ? HeightRequest : (horizontal ? across : along) + p.VerticalThickness;
            return new SizeRequest(new Size(w, h));
        }
    }

    public class AbsoluteLayout : Layout<View>
    {
    }

    public sealed class RowDefinition
    {
        public GridLength Height { get; set; } = GridLength.Star;
        public RowDefinition() { }
        public RowDefinition(GridLength height) { Height = height; }
    }

    public sealed class ColumnDefinition
    {
        public GridLength Width { get; set; } = GridLength.Star;
        public ColumnDefinition() { }
        public ColumnDefinition(GridLength width) { Width = width; }
    }

    public sealed class RowDefinitionCollection : List<RowDefinition>
    {
        public RowDefinitionCollection() { }
        public RowDefinitionCollection(params RowDefinition[] definitions) : base(definitions) { }
    }

    public sealed class ColumnDefinitionCollection : List<ColumnDefinition>
    {
        public ColumnDefinitionCollection() { }
        public ColumnDefinitionCollection(params ColumnDefinition[] definitions) : base(definitions) { }
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0, propertyChanged: Relayout);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0, propertyChanged: Relayout);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1, propertyChanged: Relayout);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1, propertyChanged: Relayout);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6.0);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6.0);

        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();

        public new IGridList<View> Children => (IGridList<View>)InternalChildren;

        internal override ElementCollection<View> CreateChildren() => new GridChildren(this);

        public static int GetRow(BindableObject b) => (int)b.GetValue(RowProperty);
        public static int GetColumn(BindableObject b) => (int)b.GetValue(ColumnProperty);
        public static int GetRowSpan(BindableObject b) => (int)b.GetValue(RowSpanProperty);
        public static int GetColumnSpan(BindableObject b) => (int)b.GetValue(ColumnSpanProperty);
        public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject b, int value) => b.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject b, int value) => b.SetValue(ColumnSpanProperty, value);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
            void AddHorizontal(View view);
            void AddVertical(View view);
        }

        private sealed class GridChildren : ElementCollection<View>, IGridList<View>
        {
            private readonly Grid _grid;
            public GridChildren(Grid grid) : base(grid) { _grid = grid; }

            public void Add(View view, int left, int top)
            {
                SetColumn(view, left);
                SetRow(view, top);
                Add(view);
            }

            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left);
                SetRow(view, top);
                SetColumnSpan(view, Math.Max(1, right - left));
                SetRowSpan(view, Math.Max(1, bottom - top));
                Add(view);
            }

            public void AddHorizontal(View view)
            {
                int col = this.Count == 0 ? 0 : this.Max(v => GetColumn(v) + GetColumnSpan(v));
                Add(view, col, 0);
            }

            public void AddVertical(View view)
            {
                int row = this.Count == 0 ? 0 : this.Max(v => GetRow(v) + GetRowSpan(v));
                Add(view, 0, row);
            }
        }

        // Splits a length over the definitions: absolute first, auto from the children's requests, star shares the rest.
        private double[] Split(IList<GridLength> defs, double length, double spacing, bool width)
        {
            if (defs.Count == 0)
                defs = new[] { GridLength.Star };
            var sizes = new double[defs.Count];
            double used = spacing * (defs.Count - 1), stars = 0;
            for (int i = 0; i < defs.Count; i++)
            {
                if (defs[i].IsAbsolute) sizes[i] = defs[i].Value;
                else if (defs[i].IsAuto)
                {
                    var kids = base.Children.Where(c => c.IsVisible && (width ? GetColumn(c) : GetRow(c)) == i && (width ? GetColumnSpan(c) : GetRowSpan(c)) == 1);
                    sizes[i] = kids.Select(c => RequestOf(c, width) + (width ? c.Margin.HorizontalThickness : c.Margin.VerticalThickness)).DefaultIfEmpty(0).Max();
                }
                else { stars += defs[i].Value; continue; }
                used += sizes[i];
            }
            double free = Math.Max(0, length - used);
            for (int i = 0; i < defs.Count; i++)
                if (defs[i].IsStar)
                    sizes[i] = stars > 0 ? free * defs[i].Value / stars : 0;
            return sizes;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var cols = Split(ColumnDefinitions.Select(c => c.Width).ToList(), width, ColumnSpacing, true);
            var rows = Split(RowDefinitions.Select(r => r.Height).ToList(), height, RowSpacing, false);
            foreach (var child in base.Children.ToList())
            {
                if (!child.IsVisible)
                    continue;
                Span(cols, GetColumn(child), GetColumnSpan(child), ColumnSpacing, out var cx, out var cw);
                Span(rows, GetRow(child), GetRowSpan(child), RowSpacing, out var ry, out var rh);
                LayoutChildIntoBoundingRegion(child, new Rect(x + cx, y + ry, cw, rh));
            }
        }

        private static void Span(double[] sizes, int start, int span, double spacing, out double pos, out double length)
        {
            start = Math.Max(0, Math.Min(start, sizes.Length - 1));
            int end = Math.Min(sizes.Length, start + Math.Max(1, span));
            pos = 0;
            for (int i = 0; i < start; i++) pos += sizes[i] + spacing;
            length = 0;
            for (int i = start; i < end; i++) length += sizes[i] + (i > start ? spacing : 0);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double Total(IList<GridLength> defs, double spacing, bool width) =>
                WidthOrHeightRequest(width) >= 0 ? WidthOrHeightRequest(width) : Split(defs, 0, spacing, width).Sum() + spacing * Math.Max(0, defs.Count - 1);
            var p = Padding;
            return new SizeRequest(new Size(Total(ColumnDefinitions.Select(c => c.Width).ToList(), ColumnSpacing, true) + p.HorizontalThickness,
                Total(RowDefinitions.Select(r => r.Height).ToList(), RowSpacing, false) + p.VerticalThickness));
        }

        private double WidthOrHeightRequest(bool width) => width ? WidthRequest : HeightRequest;
    }
}
