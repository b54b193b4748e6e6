/*
 * Collects values of a struct type and reports one common value. Add keeps the first value and
 * tracks whether every later value equals it, and SetValue sets an override. Get returns the
 * override if there is one, else the common value, else the default given when the accumulator was
 * converted from a T.
 */
using System;

namespace JaldaLin
{
    public class Accumulator<T> where T : struct
    {
        private bool _empty;
        private T? _dirtyValue;

        private T _defaultValue;

        public T Value { get; private set; }
        public bool Same { get; private set; }

        public bool DebugSetNotSame() => Same = false;

        public bool IsDefault => Value.Equals(_defaultValue);

        private Accumulator(T def)
        {
            _defaultValue = def;
            _empty = true;
            Value = default;
        }
        public static implicit operator Accumulator<T>(T def) => new Accumulator<T>(def);

        /// <summary>
        /// A value that equals the common value while Same is true clears the override instead of
        /// storing it, and null also clears it.
        /// </summary>
        public void SetValue(T? value)
        {
            if (value != null)
            {
                if (Same && value.Value.Equals(Value))
                {
                    _dirtyValue = null;
                    return;
                }
            }
            _dirtyValue = value;
        }

        public void Add(T value)
        {
            if (_empty)
            {
                _empty = false;
                Same = true;
                Value = value;
                return;
            }

            if (Same)
            {
                Same = Value.Equals(value);
            }
        }

        /// <summary>
        /// If nothing was added and no override is set, Same is still false, so the default is
        /// returned after the optional debugger break.
        /// </summary>
        public T Get()
        {
            if (_dirtyValue != null)
            {
                return _dirtyValue.Value;
            }

            if (_empty && System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            if (!Same)
            {
                return _defaultValue;
            }
            return Value;
        }

    }
}
