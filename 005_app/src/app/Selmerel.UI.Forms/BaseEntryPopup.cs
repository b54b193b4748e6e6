/*
 * Provides the shared layout for the small value-entry popups: a description label on top and,
 * below it, a single row into which subclasses append labels and entries left to right in call
 * order. It adds an optional Cancel button and an OK button. Both set PopupResult and close, and
 * OK is routed through the overridable OnConfirm. Once the popup is shown, it waits 300 ms and
 * focuses the first entry that was added.
 */
using System;
using Xamarin.Forms;
using Button = Xamarin.Forms.Button;

namespace JaldaLin
{
    public class BaseEntryPopup : EntryPopup
    {
        /// <summary>
        /// This is protected so subclasses can enable or disable confirming, as TextEntryPopup does
        /// when text is required.
        /// </summary>
        protected readonly Button _confirm;
        private readonly SelmerelLabel _description;
        private readonly Grid _container;

        protected string Description
        {
            get => _description.Text;
            set => _description.Text = value;
        }

        protected BaseEntryPopup(Boolean cancelable = true)
        {
            var content = new Grid();
            content.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });
            content.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Star
            });
            _description = new SelmerelLabel
            {
                VerticalOptions = LayoutOptions.Center
            };
            content.Children_Add(_description, 0, 0);
            _container = new Grid();
            content.Children_Add(_container, 0, 1);
            Content = content;

            if (cancelable)
            {
                AddCancelButton(CancelHandler);
            }
            _confirm = AddOKButton(ConfirmHandler);
        }

        /// <summary>
        /// Because this is async void, control returns to the caller at the await, and focus moves
        /// 300 ms later. If no entries were added, FocusFirstEntry does nothing.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();

            await System.Threading.Tasks.Task.Delay(300);
            FocusFirstEntry();
        }

        protected SelmerelLabel AddLabel(String text)
        {
            _container.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });
            var label = new SelmerelLabel
            {
                Text = text,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Each AddLabel or AddEntry call appends one column and one child, so using the
            // current child count as the column index places the new child in the column just
            // added.
            _container.Children_Add(label, _container.Children.Count, 0);

            return label;
        }

        protected override T AddEntry<T>(T entry)
        {
            _container.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Star
            });
            _container.Children_Add(entry, _container.Children.Count, 0);
            // Registering the entry with EntryPopup after placing it brings it into focus chaining
            // and keyboard show and hide handling.
            base.AddEntry(entry);
            return entry;
        }

        protected override void ClearEntries()
        {
            base.ClearEntries();
            _container.Children.Clear();
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        private void ConfirmHandler(object sender, EventArgs e)
        {
            OnConfirm();
        }

        /// <summary>
        /// This is overridable so a subclass can check or adjust values before closing. An override
        /// that skips this base call keeps the popup open.
        /// </summary>
        protected virtual void OnConfirm()
        {
            PopupResult = PopupResult.OK;
            Close();
        }
    }
}
