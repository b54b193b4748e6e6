using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// A row of the backup list: the backup's name and date, and the button that restores it (BackupViewModel).
    /// </summary>
    public class BackupItemView : Grid
    {
        private readonly SelmerelLabel _name;
        private readonly SelmerelLabel _date;

        public BackupItemView()
        {
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var name = _name = new SelmerelLabel();
            name.SetBinding(Label.TextProperty, nameof(BackupViewModel.Name));
            var date = _date = new SelmerelLabel();
            date.SetBinding(Label.TextProperty, nameof(BackupViewModel.Date));
            var apply = new SelmerelButton { Text = Localization.Current.backups_restore_backup };
            apply.SetBinding(Button.CommandProperty, nameof(BackupViewModel.ApplyCommand));

            Children.Add(new StackLayout { Children = { name, date } }, 0, 0);
            Children.Add(apply, 1, 0);
        }

        // a listed backup is known by its path only: its name and date come from the file
        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is BackupViewModel item && item.Name == null)
            {
                await item.LoadBackupFile();
                _name.SetBinding(Label.TextProperty, nameof(BackupViewModel.Name));
                _date.SetBinding(Label.TextProperty, nameof(BackupViewModel.Date));
            }
        }
    }
}
