/*
 * Holds a saved value that Value returns until the entry expires, then returns ReferenceValue
 * instead; an always-valid entry does not expire until a reference value that differs from the
 * saved one arrives.
 */
using System;

namespace JaldaLin
{
    public class CacheEntry<T> where T : IComparable
    {
        public T ReferenceValue { get; set; }

        public T Value
        {
            get
            {
                return IsExpired ? ReferenceValue : _savedValue;
            }
        }


        private bool IsExpired => (DateTime.Now - _createdAt).TotalMilliseconds >= _expirationInterval && !_alwaysValid;

        public CacheEntry(T value, int expirationInterval = 5000, bool alwaysValid = false)
        {
            _savedValue = value;
            _alwaysValid = alwaysValid;
            _expirationInterval = expirationInterval;
            _createdAt = DateTime.Now;
        }

        public void SetReferenceValue(T value)
        {
            ReferenceValue = value;
            // Example with the default 5000 ms: saved 10, always valid, SetReferenceValue(12) at 2
            // s clears the flag, so Value stays 10 until 5 s and then gives 12. value must not be
            // null, since Equals is called on it.
            if (!value.Equals(Value))
            {
                _alwaysValid = false;
            }
        }

        public static CacheEntry<T> Create(T value) => new CacheEntry<T>(value) { ReferenceValue = value };

        public static implicit operator CacheEntry<T>(T value)
        {
            return new CacheEntry<T>(value, alwaysValid: false);
        }

        private bool _alwaysValid;

        private readonly int _expirationInterval;
        private readonly DateTime _createdAt;
        private readonly T _savedValue;
    }
}
