using System;

namespace JaldaLin
{
    /// <summary>
    /// Small helpers the pages chain while they build their controls.
    /// </summary>
    public static class ScopeExtensions
    {
        public static T Also<T>(this T value, Action<T> action)
        {
            action(value);
            return value;
        }

        public static int ToInt(this bool value) => value ? 1 : 0;
    }
}
