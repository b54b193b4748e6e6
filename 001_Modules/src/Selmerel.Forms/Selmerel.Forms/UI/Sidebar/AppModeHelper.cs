/*
 * Gate for online-only actions: it returns true and shows the not-connected alert when offline,
 * and always returns false on a virtual device.
 */
using Selmerel.Core;

namespace JaldaLin
{
    public static class AppModeHelper
    {
        public static bool CheckForOfflineMode()
        {
            if (SystemInfo.Current.VirtualDevice) return false;

            var value = !SystemInfo.Current.IsOnline;
            if (value) ShowOfflinePopup();
            return value;
        }

        private static void ShowOfflinePopup()
        {
            SelmerelNavigation.Current.DisplayAlert(Localization.Current.not_connected_dialog_desc);
        }
    }
}
