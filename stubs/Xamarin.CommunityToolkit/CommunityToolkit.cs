// Stand-in for Xamarin.CommunityToolkit: XCT.Init, Expander, FuncConverter and the Bind markup extension,
// and the namespaces the code imports.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static bool IsInitialized { get; private set; }
        public static void Init() => IsInitialized = true;
    }
}

namespace Xamarin.CommunityToolkit.Markup
{
    public class FuncConverter<TSource, TDest> : IValueConverter
    {
        private readonly Func<TSource, TDest> _convert;
        private readonly Func<TDest, TSource> _convertBack;

        public FuncConverter(Func<TSource, TDest> convert = null, Func<TDest, TSource> convertBack = null)
        {
            _convert = convert;
            _convertBack = convertBack;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            _convert == null ? default(TDest) : _convert(value is TSource s ? s : default);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            _convertBack == null ? default(TSource) : _convertBack(value is TDest d ? d : default);
    }

    public static class BindableObjectExtensions
    {
        public static TBindable Bind<TBindable>(this TBindable bindable, BindableProperty targetProperty, string path = ".", BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null,
            object targetNullValue = null, object fallbackValue = null) where TBindable : BindableObject
        {
            bindable.SetBinding(targetProperty, new Binding(path, mode, converter, converterParameter, stringFormat, source)
            {
                TargetNullValue = targetNullValue,
                FallbackValue = fallbackValue
            });
            return bindable;
        }
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    // A header that shows or hides its content when tapped.
    public class Expander : ContentView
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Expander)b).Update());
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
            propertyChanged: (b, o, n) => ((Expander)b).Update());
        public new static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null,
            propertyChanged: (b, o, n) => ((Expander)b).Update());
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander));

        private readonly StackLayout _stack = new StackLayout { Spacing = 0 };
        private readonly TapGestureRecognizer _tap = new TapGestureRecognizer();
        private View _header;

        public Expander()
        {
            _tap.Tapped += (s, e) =>
            {
                if (IsEnabled)
                {
                    IsExpanded = !IsExpanded;
                    Tapped?.Invoke(this, EventArgs.Empty);
                }
            };
            base.Content = _stack;
        }

        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public new View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        public event EventHandler Tapped;

        private void Update()
        {
            if (_header != Header)
            {
                _header?.GestureRecognizers.Remove(_tap);
                _header = Header;
                _header?.GestureRecognizers.Add(_tap);
            }
            if (IsExpanded && Content == null && ContentTemplate != null)
            {
                Content = ContentTemplate.CreateContent() as View;
                return;
            }
            _stack.Children.Clear();
            if (Header != null)
                _stack.Children.Add(Header);
            if (Content != null)
            {
                Content.IsVisible = IsExpanded;
                _stack.Children.Add(Content);
            }
        }
    }
}

// The following namespaces are imported by the app but none of their members is used; one type each makes them exist.
namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    public class ToastOptions
    {
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigationExtensions
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public abstract class ObservableObject
    {
    }
}

namespace Xamarin.CommunityToolkit.Xaml
{
    public sealed class Translate
    {
    }
}
