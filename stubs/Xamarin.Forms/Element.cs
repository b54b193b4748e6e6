// Stand-in for Xamarin.Forms: Element, VisualElement, View, effects and the element tree (Parent, logical children,
// inherited BindingContext). Bounds are set by Layout(Rect); there is no native measuring.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class ElementEventArgs : EventArgs
    {
        public Element Element { get; }
        public ElementEventArgs(Element element) { Element = element; }
    }

    public abstract class Element : BindableObject
    {
        private Element _parent;
        private readonly List<Element> _children = new List<Element>();
        private ObservableCollection<Effect> _effects;

        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element));

        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string StyleId { get; set; }
        public string ClassId { get; set; }
        public Guid Id { get; } = Guid.NewGuid();

        public event EventHandler<ElementEventArgs> ChildAdded;
        public event EventHandler<ElementEventArgs> ChildRemoved;

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value)
                    return;
                OnPropertyChanging(nameof(Parent));
                _parent = value;
                if (value != null)
                    SetInheritedBindingContext(this, value.BindingContext);
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }

        protected virtual void OnParentSet() { }

        public IReadOnlyList<Element> LogicalChildren => _children;

        public IList<Effect> Effects
        {
            get
            {
                if (_effects == null)
                {
                    _effects = new ObservableCollection<Effect>();
                    _effects.CollectionChanged += (s, e) =>
                    {
                        if (e.OldItems != null) foreach (Effect fx in e.OldItems) fx.Detach();
                        if (e.NewItems != null) foreach (Effect fx in e.NewItems) fx.Attach(this);
                    };
                }
                return _effects;
            }
        }

        internal void AddLogicalChild(Element child)
        {
            if (child == null || _children.Contains(child))
                return;
            child.Parent?._children.Remove(child);
            _children.Add(child);
            child.Parent = this;
            OnChildAdded(child);
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null || !_children.Remove(child))
                return;
            if (child.Parent == this)
                child.Parent = null;
            OnChildRemoved(child);
        }

        internal void MoveLogicalChild(Element child, bool toEnd)
        {
            if (_children.Remove(child))
            {
                if (toEnd) _children.Add(child);
                else _children.Insert(0, child);
            }
        }

        protected virtual void OnChildAdded(Element child) => ChildAdded?.Invoke(this, new ElementEventArgs(child));
        protected virtual void OnChildRemoved(Element child) => ChildRemoved?.Invoke(this, new ElementEventArgs(child));

        public IEnumerable<Element> Descendants()
        {
            foreach (var c in _children.ToList())
            {
                yield return c;
                foreach (var d in c.Descendants())
                    yield return d;
            }
        }

        protected override void OnBindingContextChanged()
        {
            foreach (var c in _children.ToList())
                SetInheritedBindingContext(c, BindingContext);
            base.OnBindingContextChanged();
        }
    }

    public partial class Effect
    {
        public Element Element { get; private set; }
        public bool IsAttached { get; private set; }
        public string ResolveId { get; }
        protected Effect() { }
        internal Effect(string id) { ResolveId = id; }
        internal void Attach(Element element) { Element = element; IsAttached = true; OnAttached(); }
        internal void Detach() { OnDetached(); IsAttached = false; Element = null; }
        protected virtual void OnAttached() { }
        protected virtual void OnDetached() { }
    }

    // The platform side of an effect: the native container and control it is attached to.
    public abstract class PlatformEffect<TContainer, TControl> : Effect where TContainer : class where TControl : class
    {
        public TContainer Container { get; set; }
        public TControl Control { get; set; }
    }

    // An effect by name: attached to a view, it attaches the platform effect exported under that name
    // ([assembly: ExportEffect] in a [assembly: ResolutionGroupName]) on a native view of its own, as a renderer does.
    public class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId) : base(effectId) { }

        internal Effect Inner { get; private set; }

        protected override void OnAttached()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var group = assembly.GetCustomAttribute<ResolutionGroupNameAttribute>()?.ShortName;
                var export = assembly.GetCustomAttributes<ExportEffectAttribute>().FirstOrDefault(a => group + "." + a.Id == ResolveId);
                if (export == null)
                    continue;
                Inner = (Effect)Activator.CreateInstance(export.Type);
                if (Inner is PlatformEffect<global::Android.Views.View, global::Android.Views.View> platform)
                    platform.Container = new global::Android.Views.View();
                Inner.Attach(Element);
                return;
            }
        }

        protected override void OnDetached() => Inner?.Detach();
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResolutionGroupNameAttribute : Attribute
    {
        public string ShortName { get; }
        public ResolutionGroupNameAttribute(string shortName) { ShortName = shortName; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportEffectAttribute : Attribute
    {
        public Type Type { get; }
        public string Id { get; }
        public ExportEffectAttribute(Type effectType, string uniqueName) { Type = effectType; Id = uniqueName; }
    }

    public class FocusEventArgs : EventArgs
    {
        public bool IsFocused { get; }
        public VisualElement VisualElement { get; }
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
    }

    public class VisualElement : Element, IAnimatable
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true,
            propertyChanged: Relayout);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1.0,
            coerceValue: (b, v) => Math.Min(1, Math.Max(0, (double)v)));
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1.0,
            propertyChanged: Relayout);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1.0,
            propertyChanged: Relayout);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty ScaleXProperty = BindableProperty.Create(nameof(ScaleX), typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty ScaleYProperty = BindableProperty.Create(nameof(ScaleY), typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty AnchorXProperty = BindableProperty.Create(nameof(AnchorX), typeof(double), typeof(VisualElement), 0.5);
        public static readonly BindableProperty AnchorYProperty = BindableProperty.Create(nameof(AnchorY), typeof(double), typeof(VisualElement), 0.5);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((Style)n)?.ApplyTo((VisualElement)b));
        public static readonly BindableProperty XProperty = BindableProperty.Create(nameof(X), typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty YProperty = BindableProperty.Create(nameof(Y), typeof(double), typeof(VisualElement), 0.0);
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(double), typeof(VisualElement), -1.0);

        private bool _focused;

        // A change of size request, visibility or margin lets the parent place its children again.
        internal static void Relayout(BindableObject b, object o, object n) => ((b as Element)?.Parent as VisualElement)?.ArrangeChildren();

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double ScaleX { get => (double)GetValue(ScaleXProperty); set => SetValue(ScaleXProperty, value); }
        public double ScaleY { get => (double)GetValue(ScaleYProperty); set => SetValue(ScaleYProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double AnchorX { get => (double)GetValue(AnchorXProperty); set => SetValue(AnchorXProperty, value); }
        public double AnchorY { get => (double)GetValue(AnchorYProperty); set => SetValue(AnchorYProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public double X => (double)GetValue(XProperty);
        public double Y => (double)GetValue(YProperty);
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        public Rect Bounds => new Rect(X, Y, Width, Height);
        public bool IsFocused => _focused;

        public INavigation Navigation => new NavigationProxy(this);

        public event EventHandler SizeChanged;
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        // Sets the bounds the parent gives; a new size calls OnSizeAllocated.
        public void Layout(Rect bounds)
        {
            bool sized = bounds.Width != Width || bounds.Height != Height;
            SetValue(XProperty, bounds.X);
            SetValue(YProperty, bounds.Y);
            SetValue(WidthProperty, bounds.Width);
            SetValue(HeightProperty, bounds.Height);
            if (sized)
            {
                OnSizeAllocated(bounds.Width, bounds.Height);
                SizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private bool _arranging, _again;

        // Places the children again; a change made while placing them is followed by a few more rounds, not by recursion.
        internal void ArrangeChildren()
        {
            if (_arranging)
            {
                _again = true;
                return;
            }
            _arranging = true;
            try
            {
                int rounds = 0;
                do
                {
                    _again = false;
                    ArrangeCore();
                }
                while (_again && ++rounds < 3);
            }
            finally
            {
                _arranging = false;
            }
        }

        internal virtual void ArrangeCore() { }

        protected virtual void OnSizeAllocated(double width, double height) => ArrangeChildren();

        public SizeRequest Measure(double widthConstraint, double heightConstraint) => OnMeasure(widthConstraint, heightConstraint);

        protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var s = new Size(WidthRequest >= 0 ? WidthRequest : 0, HeightRequest >= 0 ? HeightRequest : 0);
            return new SizeRequest(s);
        }

        public void InvalidateMeasure() => (Parent as VisualElement)?.ArrangeChildren();

        public bool Focus()
        {
            if (!IsEnabled || _focused)
                return _focused;
            _focused = true;
            OnPropertyChanged(nameof(IsFocused));
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (!_focused)
                return;
            _focused = false;
            OnPropertyChanged(nameof(IsFocused));
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        public void BatchBegin() { }
        public void BatchCommit() { }
    }

    public interface IGestureRecognizer { }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness),
            propertyChanged: Relayout);

        private ObservableCollection<IGestureRecognizer> _gestures;

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }

        public IList<IGestureRecognizer> GestureRecognizers
        {
            get
            {
                if (_gestures == null)
                {
                    _gestures = new ObservableCollection<IGestureRecognizer>();
                    _gestures.CollectionChanged += (s, e) =>
                    {
                        if (e.OldItems != null) foreach (var g in e.OldItems.OfType<Element>()) RemoveLogicalChild(g);
                        if (e.NewItems != null) foreach (var g in e.NewItems.OfType<Element>()) AddLogicalChild(g);
                    };
                }
                return _gestures;
            }
        }
    }
}
