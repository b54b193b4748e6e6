/*
 * Asks for a backup name in a plain text entry prefilled with the localized default name; Name
 * returns the text exactly as typed, with no check for required text.
 */
using JaldaLin.Strings;

namespace JaldaLin
{
    public class NewBackupNameEntryPopup : BaseEntryPopup
    {
        private readonly SelmerelEntry _entry;
        public string Name => _entry.Text;

        public NewBackupNameEntryPopup()
        {
            Title = Localization.Current.backups_createbackup;
            Description = Localization.Current.general_name;
            _entry = AddEntry( new SelmerelEntry {Text = Localization.Current.backups_new_backup });
        }
    }
}
