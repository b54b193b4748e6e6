/*
 * Represents one backup file in a list of backups. It reads the file's name, timestamp, autobackup
 * flag and program pages on a worker thread. Its apply command opens a restore popup, then starts
 * the restore with the chosen options and this file's path. LoadBackupFile should run before the
 * command, because the popup only offers per-page choices when ProgramPages is filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BackupViewModel : ViewModelBase
    {
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public ICommand ApplyCommand { get; }

        public BackupViewModel()
        {
            ApplyCommand = new Command(ApplyCommandHandler);
        }

        /// <summary>
        /// This is async void because a Command calls it. Any popup result other than OK ends here
        /// and nothing is started.
        /// </summary>
        private async void ApplyCommandHandler()
        {
            var popup = new BackupRestorePopup(this);

            if (await SelmerelNavigation.Current.ShowPopup(popup) != PopupResult.OK)
            {
                return;
            }

            var config = popup.GetConfig();
            config.Path = Path;
            AppNavigation.Current.StartSplash(config);
        }

        public DateTime Date { get; private set; }
        public long TimeStamp { get; private set; }
        public bool Autobackup { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
        public List<ProgramPage> ProgramPages { get; set; }

        public void SetDate(long unixDate)
        {
            TimeStamp = unixDate;
            // The value is milliseconds since the Unix epoch in UTC, so 1000 is one second after
            // the epoch; ToLocalTime then shifts it to device time.
            var date = DateTimeOffset.FromUnixTimeMilliseconds(unixDate);
            Date = date.DateTime.ToLocalTime();
        }

        /// <summary>
        /// Unlike the other overload, this one leaves TimeStamp as it was.
        /// </summary>
        public void SetDate(DateTime date)
        {
            Date = date;
        }

        public async Task LoadBackupFile()
        {
            await Task.Run(() =>
            {
                // The file is opened outside the try, so a missing or unreadable file faults the
                // returned task instead of marking the entry broken.
                using (var fileStream = File.OpenRead(Path))
                {
                    try
                    {
                        // The current ProgramPages go into the parse and are then replaced by the
                        // parsed list. If parsing fails, only Name changes and the other
                        // properties keep their earlier values.
                        var backupInfo = BackupManager.ReadXml(fileStream, 0, 0xffff, ProgramPages);

                        Name = backupInfo.Name;
                        SetDate(backupInfo.Timestamp);
                        Autobackup = backupInfo.Autobackup;
                        ProgramPages = backupInfo.ProgramPages;
                    }
                    catch
                    {
                        Name = "Backup file is broken!";
                    }
                }
            });
        }
    }
}
