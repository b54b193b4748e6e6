using System;

namespace JaldaLin
{
    /// <summary>
    /// The phone/tablet layout override of the live code (read by SelmerelSizes.Init).
    /// </summary>
    public static partial class SelmerelPref
    {
        public static SelmerelDeviceIdiom device_idiom
        {
            get => (SelmerelDeviceIdiom)Pref.Get("device_idiom", (int)default(SelmerelDeviceIdiom));
            set => Pref.Set("device_idiom", (int)value);
        }
    }
}
