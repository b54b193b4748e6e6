/*
 * Lists the backup files found in the backups directory and lets the user create, share or delete
 * backups. _items holds one view model per file and feeds the ListView, while _selectedItem tracks
 * the one marked through its IsSelected flag. Tapping a row updates that selection, and
 * UpdateToolbar then shows the share and delete buttons only while an item is selected. The list
 * is rebuilt from disk each time the page appears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace JaldaLin
{
    public class BackupAndRestorePage : SelmerelPage
    {
        /// <summary>
        /// Both buttons start hidden and act on _selectedItem, so they must stay hidden whenever
        /// nothing is selected.
        /// </summary>
        readonly SelmerelImageButton _shareButton;
        readonly SelmerelImageButton _deleteButton;

        ObservableCollection<BackupViewModel> _items;
        BackupViewModel _selectedItem;

        readonly ListView _listView;

        public BackupAndRestorePage()
        {
            Title = Localization.Current.sidebar_backup_and_restore;

            _shareButton = new ToolbarButton("toolbar_ic_action_share_ios.png") {IsVisible = false};
            _shareButton.Clicked += ShareClickedHandler;

            _deleteButton = new ToolbarButton("toolbar_ic_action_discard.png") {IsVisible = false};
            _deleteButton.Clicked += DeleteClickedHandler;

            var addButton = new ToolbarButton("toolbar_ic_action_new.png");
            addButton.Clicked += AddClickedHandler;

            AddNavigationBarItem(_shareButton);
            AddNavigationBarItem(_deleteButton);
            AddNavigationBarItem(addButton);

            var tileTemplate = new DataTemplate(() =>
            {
                var view = new BackupItemView();
                return new ViewCell {View = view };
            });

            // Each row is twice the standard height, and rows reuse their BackupItemView cells as
            // they scroll.
            _listView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                RowHeight = (int)(SelmerelSizes.StandardHeight * 2),
                BackgroundColor = Color.Transparent,
                SeparatorColor = Color.Black,
                ItemTemplate = tileTemplate,
                Margin = 5d
            };

            _listView.ItemTapped += ListViewItemTappedHandler;
            SetContent(_listView);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadData();
        }

        void LoadData()
        {
            // A fresh collection replaces the old one on every load, so a previous selection does
            // not carry over.
            _items = new ObservableCollection<BackupViewModel>();

            var di = new DirectoryInfo(SelmerelFileTools.BackupsDirectory);
            // Files are listed oldest first by creation time, and any file that IsBackupFile
            // rejects is skipped.
            foreach (var fi in di.GetFiles().OrderBy(x => x.CreationTime))
            {
                var filePath = fi.FullName;
                if (!SelmerelFileTools.IsBackupFile(filePath))
                {
                    continue;
                }

                var v = new BackupViewModel {Path = filePath};
                _items.Add(v);
            }

            UpdateData(_items);
            UpdateToolbar();
        }

        void UpdateData(IEnumerable<BackupViewModel> items)
        {
            // ItemsSource is assigned on the main thread, because LoadData does not itself ensure
            // it runs there.
            Device.BeginInvokeOnMainThread(() =>
            {
                _listView.ItemsSource = items;
            });
        }

        void ListViewItemTappedHandler(object sender, ItemTappedEventArgs e)
        {
            // unselect previous
            if (_selectedItem != null)
            {
                _selectedItem.IsSelected = false;
            }

            // get newly selected item
            _selectedItem = _listView.SelectedItem as BackupViewModel;
            // A tap that yields no BackupViewModel leaves the previous item unselected and does
            // not refresh the toolbar.
            if (_selectedItem == null)
            {
                return;
            }

            // update
            _selectedItem.IsSelected = true;
            // The ListView's own selection is cleared at once, so the highlight comes only from
            // the view model's IsSelected flag and tapping the same row again re-selects it.
            _listView.SelectedItem = null;
            UpdateToolbar();
        }

        void ShareClickedHandler()
        {
            // The share task is discarded rather than awaited, so failures in it are not reported
            // here.
            _ = FileTransferHelper.ShareFile(_selectedItem.Path);
        }

        async void DeleteClickedHandler()
        {
            var ok = await SelmerelNavigation.Current.DisplayConfirmationAlert(Localization.Current.backups_delete_desc);
            if (!ok)
            {
                return;
            }

            // The file is deleted first, and removing it from the ObservableCollection then drops
            // its row from the bound list.
            File.Delete(_selectedItem.Path);
            _items.Remove(_selectedItem);

            var ts = SelmerelPref.last_autobackup_timestamp;
            // When the deleted backup is the automatic one recorded in preferences, the stored
            // timestamp is recomputed from the automatic backups that remain.
            if (_selectedItem.TimeStamp == ts && _selectedItem.Autobackup)
            {
                SelmerelPref.last_autobackup_timestamp = GetLastAutoBackupTimestamp();
            }
            _selectedItem = null;

            UpdateToolbar();
        }

        /// <summary>
        /// Returns the newest timestamp among the remaining automatic backups, or 0 when none
        /// remain; for example, timestamps 100 and 250 give 250.
        /// </summary>
        long GetLastAutoBackupTimestamp()
        {
            var autoItems = _items.Where(x => x.Autobackup);
            if (!autoItems.Any())
            {
                return 0; 
            }
                
            return autoItems.Max(x => x.TimeStamp);            
        }

        async void AddClickedHandler()
        {
            var popup = new NewBackupNameEntryPopup();
            var res = await SelmerelNavigation.Current.ShowPopup(popup);
            if (res != PopupResult.OK)
            {
                return;
            }

            // A new path is generated before CreateBackup runs; if CreateBackup throws, its
            // message is shown and no list entry is added.
            var path = SelmerelFileTools.GenerateBackupFilePath();
            try
            {
                BackupManager.CreateBackup(path, popup.Name, false, false);
            }
            catch (Exception exc)
            {
                await SelmerelNavigation.Current.DisplayAlert(exc.Message);
                return;
            }

            // The new entry is appended last, matching the oldest-first order, and is dated with
            // the local time of creation.
            var backupViewModel = new BackupViewModel
            {
                Name = popup.Name,
                Path = path
            };
            var now = DateTime.Now;
            backupViewModel.SetDate(now);
            _items.Add(backupViewModel);

            await backupViewModel.LoadBackupFile();
        }

        void UpdateToolbar()
        {
            // A selection counts only while some item reports IsSelected; when none does,
            // _selectedItem is cleared so the share and delete buttons cannot act on a stale item.
            var anySelected = _items.Any(x => x.IsSelected);
            if (!anySelected)
            {
                _selectedItem = null;
            }

            var visible = (_selectedItem != null);
            _shareButton.IsVisible = _deleteButton.IsVisible = visible;
        }
    }
}
