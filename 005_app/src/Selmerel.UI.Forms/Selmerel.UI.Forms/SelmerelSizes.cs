/*
 * Holds shared layout sizes. Init applies a user-chosen phone or tablet idiom override and stores
 * the screen size in portrait device-independent units. It must run first, or ScreenWidth-based
 * values read 0. Font sizes come from platform named sizes scaled by SelmerelPref.ScaleFactor, one
 * size larger on non-phone devices. Most other members are fixed numbers or multiples of
 * StandardHeight.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class SelmerelSizes
    {
        public static double ScreenWidth { get; private set; }
        public static double ScreenHeight { get; private set; }
        static bool IsPhone => DeviceInfo.Idiom == DeviceIdiom.Phone;

        /// <summary>
        /// The width and height arguments are used only when the display reports a non-positive
        /// pixel size.
        /// </summary>
        public static void Init(double width = 0, double height = 0)
        {
            // Set Idiom for tablet override setting
            if (SelmerelPref.device_idiom == SelmerelDeviceIdiom.Phone)
            {
                Device.SetIdiom(TargetIdiom.Phone);
            }
            else if (SelmerelPref.device_idiom == SelmerelDeviceIdiom.Tablet)
            {
                Device.SetIdiom(TargetIdiom.Tablet);
            }

            // Set initial size from screen resolution to avoid resizing
            var info = DeviceDisplay.MainDisplayInfo;
            // A density of zero is replaced with 1 so the divisions below cannot divide by zero.
            var scale = info.Density > 0 ? info.Density : 1;
            var infoWidth = info.Width > 0 ? info.Width : width;
            var infoHeight = info.Height > 0 ? info.Height : height;
            // Pixels become device-independent units. For example, 1080x2340 at density 3 gives
            // 360x780.
            var dWidth = infoWidth / scale;
            var dHeight = infoHeight / scale;
            // The sides are swapped so ScreenWidth always holds the shorter one. A landscape
            // 780x360 is stored as width 360 and height 780.
            if (dWidth > dHeight)
            {
                ScreenWidth = dHeight;
                ScreenHeight = dWidth;
            }
            else
            {
                ScreenWidth = dWidth;
                ScreenHeight = dHeight;
            }
        }

        /// <summary>
        /// On a phone, Micro maps to the Micro named size, and elsewhere to Small. Small maps to
        /// Small or Medium in the same way.
        /// </summary>
        public static double Micro => Device.GetNamedSize(IsPhone ? NamedSize.Micro : NamedSize.Small, typeof(Label)) * SelmerelPref.ScaleFactor;
        public static double Small => Device.GetNamedSize(IsPhone ? NamedSize.Small : NamedSize.Medium, typeof(Label)) * SelmerelPref.ScaleFactor;

        /// <summary>
        /// This follows ScreenWidth, so a 360-wide screen gives 100.
        /// </summary>
        public static double ShowKeyboardTranslation => ScreenWidth / 3.6;
        public static double StandardHeight => 44;
        public static double PopupHeaderHeight => StandardHeight;
        public static double ListViewCellHeight => StandardHeight;
        public static double PopupPadding => IsPhone ? 20 : StandardHeight;
        /// <summary>
        /// On a phone, a 360 screen gives 360 - 2 * 20 = 320.
        /// </summary>
        public static double MaxPopupWidth => ScreenWidth - 2 * PopupPadding;
        public static double StandardSpacing => 14;
        public static double EffectEditorHeight => StandardHeight;
        public static double EditorButtonHeight => StandardHeight;
        public static double RuntimePicker => IsPhone ? StandardHeight : 64;
        public static double Spacing => 6;
        public static double TitleBoxSize => 40;
        public static double EffectEditorBorderWidth => 8;
        public static double Header => 48;
        public static double FilterTileSize => 96;
        public static double FilterBarSize => 96;
        public static double EffectSelectorHeight => 60;
        public static double EffectGroupSelectorHeight => 100;
        /// <summary>
        /// This is 35% of 100, which is 35.
        /// </summary>
        public static double EffectGroupSelectorSpacing => EffectGroupSelectorHeight * 0.35;
        public static double EditorPadding => 1 * 4;
        public static float EffectRendererBorder => (float)(1.5);
        public static float EffectRendererMargin => (float)(4);
        public static double SidebarSelmerelLogo => 120;
        public static double RadioPinPickerHeight => StandardHeight * 4;
        public static double Nano => Micro * 0.85;
        public static double SidebarButtonFontSize => Small;
        public static double LightFirmwareCellHeight => StandardHeight * 2;
        public static double LightFirmwareCellIconWidth => StandardHeight * 2;
        /// <summary>
        /// Unlike the other members, this is a writable static field, not a computed property.
        /// </summary>
        public static float TileGridSpacing = 2;
    }
}
