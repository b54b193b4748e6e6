// Stand-in for Xamarin.Android's Java.Lang / Java.Util / Java.IO bindings: the members part 007 calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Java.Lang
{
    // Base of every bound Java object. Handle identifies the object for JNIEnv calls.
    public class Object : IDisposable
    {
        private GCHandle _handle;

        public IntPtr Handle
        {
            get
            {
                if (!_handle.IsAllocated)
                {
                    _handle = GCHandle.Alloc(this, GCHandleType.Weak);
                }
                return GCHandle.ToIntPtr(_handle);
            }
        }

        public Class Class => new Class(GetType());

        public virtual void Dispose()
        {
        }
    }

    public sealed class Class
    {
        private static readonly Dictionary<Type, GCHandle> Handles = new Dictionary<Type, GCHandle>();

        internal Class(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }

        public IntPtr Handle
        {
            get
            {
                lock (Handles)
                {
                    if (!Handles.TryGetValue(Type, out var handle))
                    {
                        handle = GCHandle.Alloc(Type);
                        Handles[Type] = handle;
                    }
                    return GCHandle.ToIntPtr(handle);
                }
            }
        }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid _value;

        private UUID(Guid value)
        {
            _value = value;
        }

        public static UUID FromString(string name) => new UUID(Guid.Parse(name));

        public override string ToString() => _value.ToString("D");

        public override bool Equals(object obj) => obj is UUID other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();
    }

    public sealed class BitSet : Java.Lang.Object
    {
        private readonly bool[] _bits;

        public BitSet(int nbits)
        {
            _bits = new bool[nbits];
        }
    }

    public sealed class Locale : Java.Lang.Object
    {
        private readonly CultureInfo _culture;

        private Locale(CultureInfo culture)
        {
            _culture = culture;
        }

        public static Locale Default => new Locale(CultureInfo.CurrentUICulture);

        // Java prints language_COUNTRY, e.g. en_US.
        public override string ToString()
        {
            var name = _culture.Name;
            return string.IsNullOrEmpty(name) ? "en_US" : name.Replace('-', '_');
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string _path;

        public File(string path)
        {
            _path = path;
        }

        public File(string parent, string child)
        {
            _path = System.IO.Path.Combine(parent, child);
        }

        public string AbsolutePath => System.IO.Path.GetFullPath(_path);

        public override string ToString() => _path;
    }
}
