namespace JaldaLin {
    public static class AppModeHelper {
        public static bool CheckForOfflineMode() {
            bool isOfflineMode = !AppControllerService.IsConnected;
            if (isOfflineMode) {
                ShowOfflinePopup();
            }
            return isOfflineMode;
        }

        private static void ShowOfflinePopup() {
            App.CurrentPage.DisplayAlert(Utils.Esp32OrBox(Localization.Current.not_connected_dialog_desc));
        }
    }
}
