// Stand-in for Xamarin.Forms: BindableObject, BindableProperty, Binding and value converters.
// Values are stored per object with their defaults; change callbacks, PropertyChanged and bindings to the BindingContext run.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal BindingPropertyChangedDelegate Changed;
        internal BindingPropertyChangingDelegate Changing;
        internal CoerceValueDelegate Coerce;
        internal ValidateValueDelegate Validate;
        internal CreateDefaultValueDelegate DefaultCreator;

        private BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode)
        {
            PropertyName = name;
            ReturnType = returnType;
            DeclaringType = declaringType;
            if (defaultValue == null && returnType.IsValueType)
                defaultValue = Activator.CreateInstance(returnType);
            DefaultValue = defaultValue == null ? null : BindableObject.ConvertTo(defaultValue, returnType);
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
        }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode)
            {
                Changed = propertyChanged, Changing = propertyChanging, Coerce = coerceValue, Validate = validateValue, DefaultCreator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }
        internal abstract void Apply(BindableObject target, BindableProperty property);
        internal abstract void Unapply();
        internal abstract void WriteBack(object value);
    }

    public sealed class Binding : BindingBase
    {
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        private BindableObject _target;
        private BindableProperty _property;
        private readonly List<(INotifyPropertyChanged source, PropertyChangedEventHandler handler)> _watched = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        private bool _writing;

        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }

        private BindingMode EffectiveMode => Mode == BindingMode.Default ? _property.DefaultBindingMode : Mode;

        private string[] Parts => string.IsNullOrEmpty(Path) || Path == "." ? new string[0] : Path.Split('.');

        internal override void Apply(BindableObject target, BindableProperty property)
        {
            _target = target;
            _property = property;
            Refresh();
        }

        internal override void Unapply()
        {
            Unwatch();
            _target = null;
        }

        private void Unwatch()
        {
            foreach (var w in _watched) w.source.PropertyChanged -= w.handler;
            _watched.Clear();
        }

        // Watches one step of the path: only a change of that property (or of all) reads the value again.
        private void Watch(INotifyPropertyChanged source, string name)
        {
            PropertyChangedEventHandler handler = (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    Refresh();
            };
            source.PropertyChanged += handler;
            _watched.Add((source, handler));
        }

        // Walks the path from the source, watching each step, and pushes the value to the target.
        internal void Refresh()
        {
            if (_target == null)
                return;
            Unwatch();
            object current = Source ?? _target.BindingContext;
            if (current == null && FallbackValue == null)
                return;
            bool found = current != null;
            foreach (var part in Parts)
            {
                if (current == null) { found = false; break; }
                if (current is INotifyPropertyChanged npc) Watch(npc, part);
                var prop = current.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance);
                if (prop == null) { found = false; break; }
                current = prop.GetValue(current);
            }
            var mode = EffectiveMode;
            if (mode == BindingMode.OneWayToSource)
            {
                WriteBack(_target.GetValue(_property));
                return;
            }
            object value;
            if (!found)
                value = FallbackValue ?? _property.DefaultValue;
            else
            {
                value = current;
                if (Converter != null)
                    value = Converter.Convert(value, _property.ReturnType, ConverterParameter, CultureInfo.CurrentUICulture);
                if (StringFormat != null)
                    value = string.Format(StringFormat, value);
                if (value == null && TargetNullValue != null)
                    value = TargetNullValue;
            }
            _writing = true;
            try { _target.SetValueFromBinding(_property, value); }
            finally { _writing = false; }
        }

        internal override void WriteBack(object value)
        {
            if (_writing || _target == null)
                return;
            var mode = EffectiveMode;
            if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource)
                return;
            var parts = Parts;
            if (parts.Length == 0)
                return;
            object current = Source ?? _target.BindingContext;
            for (int i = 0; i < parts.Length - 1 && current != null; i++)
                current = current.GetType().GetProperty(parts[i])?.GetValue(current);
            var prop = current?.GetType().GetProperty(parts[parts.Length - 1]);
            if (prop == null || !prop.CanWrite)
                return;
            if (Converter != null)
                value = Converter.ConvertBack(value, prop.PropertyType, ConverterParameter, CultureInfo.CurrentUICulture);
            prop.SetValue(current, BindableObject.ConvertTo(value, prop.PropertyType));
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        private readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        private readonly Dictionary<BindableProperty, BindingBase> _bindings = new Dictionary<BindableProperty, BindingBase>();
        private bool _contextInherited = true;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.BindingContextWasChanged());

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set { _contextInherited = false; SetValue(BindingContextProperty, value); }
        }

        public object GetValue(BindableProperty property)
        {
            if (_values.TryGetValue(property, out var v))
                return v;
            if (property.DefaultCreator != null)
            {
                v = property.DefaultCreator(this);
                _values[property] = v;
                return v;
            }
            return property.DefaultValue;
        }

        public bool IsSet(BindableProperty property) => _values.ContainsKey(property);

        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, true);

        internal void SetValueFromBinding(BindableProperty property, object value) => SetValueCore(property, value, false);

        public void ClearValue(BindableProperty property)
        {
            var old = GetValue(property);
            _values.Remove(property);
            Changed(property, old, GetValue(property));
        }

        private void SetValueCore(BindableProperty property, object value, bool writeBack)
        {
            value = ConvertTo(value, property.ReturnType);
            if (property.Validate != null && !property.Validate(this, value))
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            if (property.Coerce != null)
                value = property.Coerce(this, value);
            var old = GetValue(property);
            bool same = Equals(old, value) && _values.ContainsKey(property);
            if (!same)
            {
                property.Changing?.Invoke(this, old, value);
                OnPropertyChanging(property.PropertyName);
                _values[property] = value;
                Changed(property, old, value);
            }
            if (writeBack && _bindings.TryGetValue(property, out var binding))
                binding.WriteBack(value);
        }

        private void Changed(BindableProperty property, object old, object value)
        {
            if (Equals(old, value))
                return;
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, old, value);
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string))
                return value.ToString();
            if (target.IsEnum && value is IConvertible)
                return Enum.ToObject(target, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            var op = target.GetMethod("op_Implicit", new[] { value.GetType() });
            if (op != null && op.ReturnType == target)
                return op.Invoke(null, new[] { value });
            return value;
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            RemoveBinding(targetProperty);
            _bindings[targetProperty] = binding;
            binding.Apply(this, targetProperty);
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (_bindings.TryGetValue(property, out var b))
            {
                b.Unapply();
                _bindings.Remove(property);
            }
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (!bindable._contextInherited)
                return;
            bindable.SetValue(BindingContextProperty, value);
        }

        internal bool HasOwnBindingContext => !_contextInherited;

        private void BindingContextWasChanged()
        {
            foreach (var kv in new List<KeyValuePair<BindableProperty, BindingBase>>(_bindings))
                if (kv.Key != BindingContextProperty)
                    kv.Value.Apply(this, kv.Key);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
        {
            self.SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat));
        }
    }
}
