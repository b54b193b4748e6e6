/*
 * Editor row for the program's name: a titled label and a text entry, shown while the editor
 * reports it can save. Typing writes the name into the program at once and calls UpdateProgram,
 * and UpdateControls reloads the entry from the program. The _changed flag marks typing since the
 * last reload; UpdateFromSelectedIfNeeded checks it so an outside rename doesn't overwrite what
 * the user is typing.
 */
using System;
using Selmerel.Core;
using Selmerel.UI.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ProgramNameElement : EditorElement
    {
        DoubleLabel _doubleLabel;
        SelmerelEntry _entry;
        bool _changed;

        public ProgramNameElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
        }

        /// <summary>
        /// Null-safe because the entry exists only between RenderControls and RemoveControls.
        /// </summary>
        public void EndEditing()
        {
            _entry?.EndEditing();
        }

        protected override bool IsActive()
        {
            return _editor.CanSave();
        }

        protected override void RenderControls()
        {
            base.RenderControls();
            _doubleLabel = new DoubleLabel
            {
                Title = Localization.Current.general_name,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            _entry = new SelmerelEntry
            {
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            _entry.TextChanged += OnEntryTextChanged;
            _editor.AddElementControls(_elementIndex, 20, _doubleLabel, _entry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            _changed = true;
            _editor.Program.Name = e.NewTextValue;
            UpdateProgram();
        }

        protected override void UpdateControls()
        {
            base.UpdateControls();
            UpdateEntryText();
            // Cleared after UpdateEntryText so that the TextChanged raised by setting the entry's
            // text doesn't count as typing.
            _changed = false;
        }

        protected override void RemoveControls()
        {
            base.RemoveControls();
            // Unsubscribed before removal; the fields are then nulled, which makes UpdateEntryText
            // do nothing until the next render.
            _entry.TextChanged -= OnEntryTextChanged;
            _editor.RemoveElementControls(_doubleLabel, _entry);
            _doubleLabel = null;
            _entry = null;
        }

        void UpdateEntryText()
        {
            if (_entry == null)
            {
                return;
            }

            _entry.Text = Localization.Localize(_editor.Program.Name);
        }

        /// <summary>
        /// Copies the selected program's name only if it is non-null, the user hasn't typed since
        /// the last reload, its UniqueId matches and its name differs.
        /// </summary>
        public void UpdateFromSelectedIfNeeded(IProgram selected)
        {
            if (selected == null)
            {
                return;
            }

            if (_changed)
            {
                return;
            }

            if (!selected.UniqueId.Equals(_editor.Program.UniqueId))
            {
                return;
            }

            if (selected.Name.Equals(_editor.Program.Name))
            {
                return;
            }

            _editor.Program.Name = selected.Name;
            UpdateEntryText();
        }
    }
}
