/*
 * Treats a missing bridge connection as offline mode; when offline, it shows an alert without
 * awaiting it and returns true so callers stop.
 */
namespace JaldaLin {
    public static class AppModeHelper {
        public static bool CheckForOfflineMode() {
            bool isOfflineMode = !BridgeData.Current.IsConnected;
            if (isOfflineMode) {
                ShowOfflinePopup();
            }
            return isOfflineMode;
        }

        private static void ShowOfflinePopup() {
            SelmerelNavigation.Current.DisplayAlert(Utils.Esp32OrBox(Localization.Current.not_connected_dialog_desc));
        }
    }
}
