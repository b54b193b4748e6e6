/*
 * Collects finished "key=value" entries in order and joins them with '&'; GetSendString adds a
 * newline at the end.
 */
using System;
using System.Collections.Generic;

namespace JaldaLin
{
    public class BoxCommandBuffer
    {
        private int _lastSetCurrentSlotValue;
        private readonly List<string> _buffer = new List<string>();

        public int Count { get => _buffer.Count; }

        public void Add(string s)
        {
            // An entry starting or ending with '&' would leave an empty field once joined, so it
            // breaks into the debugger; it is still added.
            if (s.StartsWith("&") || s.EndsWith("&")) System.Diagnostics.Debugger.Break();
            _buffer.Add(s);
        }

        public  void Add(int key, string value)
        {
            value = PrepareParamValue(value);
            // A null value writes the bare key, for example "sh1000".
            string t = value != null ? "=" + value : "";
            var k = BoxCommand.GetKey(key);
            Add(k + t);
        }

        public  void Add(int key, int value)
        {
            Add(key, value.ToString());
        }

        public void AddSetCurrentSlot(int value = 1, bool forced = false)
        {
            // A repeated slot value is skipped unless forced. The field starts at 0, so an
            // unforced first call with 0 writes nothing.
            if (!forced) if (_lastSetCurrentSlotValue == value) return;
            Add(2011, value);
            _lastSetCurrentSlotValue = value;
        }

        public string GetRawString()
        {
            return string.Join("&", _buffer);
        }

        public string GetSendString()
        {
            return GetRawString() + "\n";
        }

        /// <summary>
        /// Only spaces and '?' are escaped, so "a b?" becomes "a%20b%3F"; '&amp;' and '=' pass
        /// through unchanged.
        /// </summary>
        public static string PrepareParamValue(string value)
        {
            if (value == null) return value;
            value = value.Replace(" ", "%20");
            value = value.Replace("?", "%3F");
            return value;
        }
    }
}
