using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>
    /// Opens backup and restore: the list of backups, or the restore of an imported settings file.
    /// </summary>
    public static class BackupUI
    {
        private const string TAG = "BackupUI";

        public static async void ShowBackupAndRestorePage(string import = null)
        {
            Logger.Info(TAG, $"import:{import}");

            await SelmerelNavigation.Current.PushAsync(new BackupAndRestorePage());
            if (import == null)
            {
                return;
            }

            var item = new BackupViewModel { Path = import };
            await item.LoadBackupFile();
            item.ApplyCommand.Execute(null);
        }
    }
}
