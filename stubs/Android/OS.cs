// Stand-in for Xamarin.Android's Android.OS: build version of a current phone, bundle, parcel uuid, power manager.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        M = 23,
        Q = 29,
        R = 30,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public sealed class ParcelUuid : Java.Lang.Object
    {
        private readonly Java.Util.UUID _uuid;

        public ParcelUuid(Java.Util.UUID uuid)
        {
            _uuid = uuid;
        }

        public Java.Util.UUID Uuid => _uuid;

        public static ParcelUuid FromString(string uuid) => new ParcelUuid(Java.Util.UUID.FromString(uuid));

        public override bool Equals(object obj) => obj is ParcelUuid other && other._uuid.Equals(_uuid);

        public override int GetHashCode() => _uuid.GetHashCode();

        public override string ToString() => _uuid.ToString();
    }

    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1
    }

    public class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags flags, string tag) => new WakeLock();

        public class WakeLock : Java.Lang.Object
        {
            private bool _referenceCounted = true;
            private int _count;

            public bool IsHeld => _count > 0;

            public void SetReferenceCounted(bool value) => _referenceCounted = value;

            public void Acquire() => _count = _referenceCounted ? _count + 1 : 1;

            public void Release()
            {
                if (_count == 0)
                {
                    throw new InvalidOperationException("WakeLock under-locked");
                }
                _count = _referenceCounted ? _count - 1 : 0;
            }
        }
    }
}
