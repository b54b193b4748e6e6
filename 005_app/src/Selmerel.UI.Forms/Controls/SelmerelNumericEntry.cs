using System;
using System.Globalization;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// An entry for a number between Min and Max: the text is parsed when the entry loses the focus or completes,
    /// kept to the range, shown again in its format, and ValueChanged(old, new) is raised when the value differs.
    /// </summary>
    public abstract class SelmerelNumericEntry<T> : SelmerelEntry where T : struct, IComparable<T>
    {
        private T? _value;
        private bool _updating;

        public T Min { get; }
        public T Max { get; }
        public T Increment { get; }

        /// <summary>When the text is emptied, the value falls back to the last one instead of null.</summary>
        public bool ReplaceEmptyValue { get; set; }

        public event Action<T?, T?> ValueChanged;

        protected SelmerelNumericEntry(T min, T max, T increment, T? value)
        {
            Min = min;
            Max = max;
            Increment = increment;
            Keyboard = Keyboard.Numeric;
            HorizontalTextAlignment = TextAlignment.Center;
            SelectAllOnFocus = true;
            Unfocused += (s, e) => Commit();
            Completed += (s, e) => Commit();
            _value = Clamp(value);
            ShowValue();
        }

        /// <summary>The value, null while the entry is empty.</summary>
        protected T? NumericValue
        {
            get => _value;
            set => SetValueCore(Clamp(value), true);
        }

        protected abstract bool TryParse(String text, out T value);

        protected virtual String FormatValue(T value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private T? Clamp(T? value)
        {
            if (!value.HasValue)
                return null;
            var v = value.Value;
            if (v.CompareTo(Min) < 0) v = Min;
            if (v.CompareTo(Max) > 0) v = Max;
            return v;
        }

        private void Commit()
        {
            if (_updating)
                return;
            var text = Text?.Trim();
            if (String.IsNullOrEmpty(text))
            {
                if (ReplaceEmptyValue)
                    ShowValue();
                else
                    SetValueCore(null, true);
                return;
            }
            if (TryParse(text, out var parsed))
                SetValueCore(Clamp(parsed), true);
            else
                ShowValue();
        }

        private void SetValueCore(T? value, bool notify)
        {
            var old = _value;
            _value = value;
            ShowValue();
            if (notify && !Nullable.Equals(old, value))
                ValueChanged?.Invoke(old, value);
        }

        private void ShowValue()
        {
            _updating = true;
            Text = _value.HasValue ? FormatValue(_value.Value) : String.Empty;
            _updating = false;
        }
    }
}
