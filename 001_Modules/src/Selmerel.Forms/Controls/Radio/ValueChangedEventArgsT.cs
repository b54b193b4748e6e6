/*
 * Event data holding the previous and new value of a change, both fixed at construction.
 */
using System;

namespace JaldaLin
{
    public class ValueChangedEventArgsT<T> : EventArgs
    {
        public readonly T OldValue;
        public readonly T NewValue;

        public ValueChangedEventArgsT(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
