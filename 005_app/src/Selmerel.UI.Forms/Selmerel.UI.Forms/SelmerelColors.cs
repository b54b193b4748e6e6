using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// The app's colour palette; Init picks the accent of the app flavour (Next or classic).
    /// </summary>
    public static class SelmerelColors
    {
        private const String TAG = "SelmerelColors";

        public static Color AccentColor { get; private set; } = Color.FromHex("#F5A623");
        public static Color Black => Color.Black;
        public static Color White => Color.White;
        public static Color Transparent => Color.Transparent;
        public static Color DarkGrayColor => Color.FromHex("#2B2B2B");
        public static Color GrayColor => Color.FromHex("#7A7A7A");
        public static Color SilverColor => Color.FromHex("#C0C0C0");
        public static Color DefaultBackgroundColor => Color.FromHex("#1A1A1A");
        public static Color SidebarBackgroundColor => Color.FromHex("#232323");
        public static Color ComboBoxSeparatorColor => Color.FromHex("#3C3C3C");
        public static Color TextColor => Color.FromHex("#E6E6E6");
        public static Color WhiteTextColor => Color.White;
        public static Color HighColor => Color.FromHex("#4CAF50");
        public static Color MediumColor => Color.FromHex("#FFC107");
        public static Color LowColor => Color.FromHex("#F44336");

        public static void Init(bool isNext)
        {
            AccentColor = isNext ? Color.FromHex("#00B4D8") : Color.FromHex("#F5A623");
            Logger.Info(TAG, "Init next=" + isNext);
        }
    }
}
