/*
 * Base for popups that collect typed values: a description label sits above a single-row grid, and
 * subclasses append labels and entries to it from left to right, with Cancel and OK buttons added
 * first. The entries are tracked in a list so the first can be focused on appearing, focus can
 * move to the next on Completed, and all can be unfocused on disappearing. Focus changes on an
 * entry drive the keyboard slide in SelmerelPopup. OK runs the overridable OnConfirm, which by
 * default reports OK and closes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BaseEntryPopup : SelmerelPopup
    {
        private readonly SelmerelLabel _description;
        private readonly Grid _container;
        private readonly List<SelmerelEntry> _entries;
        /// <summary>
        /// Protected so that subclasses can enable or disable confirming, as the text and master
        /// PIN popups do.
        /// </summary>
        protected readonly Button _confirm;

        protected string Description
        {
            get
            {
                return _description.Text;
            }
            set
            {
                _description.Text = value;
            }
        }

        protected BaseEntryPopup()
        {
            var layout = new Grid();

            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The description row sizes to its text, and the entry row takes the remaining height.
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            _description = new SelmerelLabel { TextColor = Color.Silver, VerticalOptions = LayoutOptions.Center };
            layout.Children.Add(_description);

            _container = new Grid();
            layout.Children.Add(_container, 0, 1);

            Content = layout;
            _entries = new List<SelmerelEntry>();

            AddButton(Localization.Current.general_cancel, CancelHandler);
            _confirm = AddButton(Localization.Current.general_ok, ConfirmHandler);
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            // Focus waits 300 ms after appearing; a popup with no entries gets nothing focused.
            await Task.Delay(300);
            _entries.FirstOrDefault()?.Focus();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            UnfocusEntries();
        }

        protected SelmerelLabel AddLabel(string text)
        {
            // Each label or entry adds a column and goes into the column index equal to the
            // current child count, so columns and children line up only while each child adds
            // exactly one column in row 0.
            _container.ColumnDefinitions.Add(new ColumnDefinition{ Width = GridLength.Auto });
            var result = new SelmerelLabel { Text = text, TextColor = Color.White, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
            _container.Children.Add(result, _container.Children.Count, 0);
            return result;
        }

        protected T AddEntry<T>(T entry) where T : SelmerelEntry
        {
            // Entries get star width so they share whatever space the auto-sized labels leave.
            _container.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            _container.Children.Add(entry, _container.Children.Count, 0);

            entry.Focused += FocusedHandler;
            entry.Unfocused += UnfocusedHandler;
            entry.Completed += CompletedHandler;

            _entries.Add(entry);

            return entry;
        }

        protected void ClearEntries()
        {
            // Unfocus while the entries are still in the list; clearing the list first would leave
            // nothing to unfocus.
            UnfocusEntries();
            _entries.Clear();
            _container.Children.Clear();
        }

        private void UnfocusEntries()
        {
            foreach(var entry in _entries)
            {
                entry.Unfocus();
            }
        }

        private void FocusedHandler(object sender, FocusEventArgs e)
        {
            OnKeyboardShow();
        }

        private void UnfocusedHandler(object sender, FocusEventArgs e)
        {
            OnKeyboardHide();
        }

        private void CompletedHandler(object sender, System.EventArgs e)
        {
            // Completed moves focus forward: with three entries, finishing index 0 focuses index
            // 1, and finishing index 2 does nothing. A single entry stops here, and the unexpected
            // cases call Debugger.Break.
            var count = _entries.Count;

            if (count == 0)
            {
                Debugger.Break();
                return;
            }

            if (count == 1)
            {
                return;
            }

            var entry = sender as SelmerelEntry;

            if (entry == null)
            {
                Debugger.Break();
                return;
            }
            
            var index = _entries.IndexOf(entry);
            
            if (index < 0)
            {
                Debugger.Break();
                return;
            }

            if (count - index > 1)
            {
                _entries[index + 1].Focus();
            }
        }

        private void CancelHandler(object sender, System.EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        private void ConfirmHandler(object sender, System.EventArgs e)
        {
            OnConfirm();
        }

        /// <summary>
        /// Subclasses override this to act instead of closing, as the master reset popup does; an
        /// override that should close must set PopupResult and call Close itself.
        /// </summary>
        protected virtual void OnConfirm()
        {
            PopupResult = PopupResult.OK;
            Close();
        }
    }
}
