using Xamarin.Forms;

namespace JaldaLin
{
    public static class LockOrientation
    {
        /// <summary>
        /// A persisted setting. Setting it applies the lock at once through the native service.
        /// </summary>
        public static bool IsLockedOrientation
        {
            get => SelmerelPref.LockOrientation;
            set
            {
                // Stored first because UpdateOrientation reads the new value back through the
                // getter.
                SelmerelPref.LockOrientation = value;
                UpdateOrientation();
            }
        }

        public static void UpdateOrientation()
        {
            // portrait to landscape and vice versa wa are not allowed
            // only to landscapeLeft/landscapeRight/portrait back
            //-------8<------, false-> auto rotation
            //else lock orinetation
            DependencyService.Get<INativeService>().SetOrientationLock(IsLockedOrientation);
        }
    }
}
