/*
 * Keeps an ordered list of the entries a subclass registers and wires their events. Gaining focus
 * calls OnKeyboardShow and losing it calls OnKeyboardHide. Completing one entry focuses the next
 * one in registration order. Entries are unfocused when the popup disappears or when the list is
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class EntryPopup : SelmerelPopup
    {
        private readonly List<SelmerelEntry> _entries;

        protected EntryPopup()
        {
            _entries = new List<SelmerelEntry>();
        }

        public override void OnDisappearing()
        {
            // Unfocusing runs before the base call, so each focused entry's Unfocused event, and
            // with it OnKeyboardHide, fires before base.OnDisappearing.
            UnfocusEntries();
            base.OnDisappearing();
        }

        protected void FocusFirstEntry()
        {
            _entries.FirstOrDefault()?.Focus();
        }

        protected virtual T AddEntry<T>(T entry) where T : SelmerelEntry
        {
            entry.Focused += FocusedHandler;
            entry.Unfocused += UnfocusedHandler;
            entry.Completed += CompletedHandler;
            _entries.Add(entry);
            return entry;
        }


        protected virtual void ClearEntries()
        {
            UnfocusEntries();
            _entries.Clear();
        }

        private void UnfocusEntries()
        {
            foreach (var entry in _entries)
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

        /// <summary>
        /// Example with three entries: completing index 0 or 1 focuses index 1 or 2, and completing
        /// index 2 (count - index = 1) does nothing. A single entry is left alone. The
        /// Debugger.Break branches mark states that should not occur: no registered entries, a
        /// sender that is not a SelmerelEntry, or one that is not in the list.
        /// </summary>
        private void CompletedHandler(object sender, EventArgs e)
        {
            var count = _entries.Count;
            switch (count)
            {
                case 0:
                    Debugger.Break();
                    return;
                case 1:
                    return;
            }
            var current = sender as SelmerelEntry;
            if (current == null)
            {
                Debugger.Break();
                return;
            }
            var index = _entries.IndexOf(current);
            if (index < 0)
            {
                Debugger.Break();
                return;
            }
            if (count - index > 1)
            {
                var next = _entries[index + 1];
                next.Focus();
            }
        }
    }
}
