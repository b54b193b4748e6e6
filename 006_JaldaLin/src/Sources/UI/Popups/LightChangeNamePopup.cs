/*
 * Shows a modal popup for renaming one light, locking or unlocking its name with a master PIN, and
 * setting or deleting a temporary name that sits over a locked one. Refresh decides which rows are
 * visible from the light's lock and temporary-name flags, fills the entries, and records the
 * active entry's text so OkHandler can tell whether anything changed. While the popup is shown and
 * the name is locked, Ack17Helper re-queries the light about once a second until
 * LockedNameReceived is set, and then Refresh2 fills in the locked name on the main thread. Every
 * change goes through SendCommand, which pauses that polling, runs LightChangeNameHelper, and
 * either closes with OK or resumes polling and keeps the popup open.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightChangeNamePopup : SelmerelPopup
    {
        private const string TAG = "LightChangeName/LightChangeNamePopup";

        /// <summary>
        /// The light being edited; this popup writes its LockedName and LockedNameReceived and
        /// reads its lock, temporary-name and name state in Refresh.
        /// </summary>
        private readonly ILight _light;
        /// <summary>
        /// Computed once in the constructor; Refresh uses it to decide whether the temporary-name
        /// row can appear and to ignore an IsTemporaryName flag the light should not report.
        /// </summary>
        private readonly bool _tempNameSupported;

        private readonly NameLabel _lockedNameLabel;

        /// <summary>
        /// This row is shown only while the name is locked: a read-only name and a button that
        /// starts the PIN-protected unlock.
        /// </summary>
        private readonly NameLabel _nameLabel;
        private readonly SelmerelImageButton _unlockButton;
        private readonly Row _nameLabelAndUnlockButton;

        /// <summary>
        /// This row is shown only while the name is unlocked: an editable name and a toggle whose
        /// selected state means "lock the name on OK".
        /// </summary>
        private readonly NameEntry _nameEntry;
        private readonly SelmerelImageButton _lockButton;
        private readonly Row _nameEntryAndLockButton;

        /// <summary>
        /// This row is shown only when temporary names are supported and the name is locked; it
        /// edits or deletes the temporary name.
        /// </summary>
        private readonly NameLabel _tempNameLabel;
        private readonly NameEntry _tempNameEntry;
        private readonly SelmerelImageButton _deleteTempNameButton;
        private readonly Row _tempNameEntryAndDeleteTempNameButton;

        private readonly NameLabel _masterPinLabel;
        /// <summary>
        /// The master PIN row is visible only while the lock toggle is selected, and its value is
        /// sent only with a lock request.
        /// </summary>
        private readonly SelmerelLongEntry _masterPin;

        private readonly Ack17Helper _ack17;

        /// <summary>
        /// Text of whichever entry was active at the last Refresh; OkHandler compares the current
        /// text with it to detect a change.
        /// </summary>
        private string _originalEntryText;

        public LightChangeNamePopup(ILight light)
        {
            IsModal = true;

            _light = light;
            // Always reset on startup
            _light.LockedName = null;
            _light.LockedNameReceived = false;

            _tempNameSupported = LightChangeNameItem.TempNameSupported(_light);
            Logger.Info(TAG, $"_tempNameSupported:{_tempNameSupported}");

            this.Title = Localization.Current.lights_change_name_header;

            Label descriptionLabel = new NameLabel()
            {
                Text = Localization.Current.lights_change_name_text,
                FontSize = App.Sizes.Small,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            // Locked name
            _lockedNameLabel = new NameLabel()
            {
                Text = LocalizationTodo.TODO("Locked name:")
            };

            // Current name
            _nameLabel = new NameLabel();

            _unlockButton = new SelmerelImageButton("ic_action_secure.png");
            _unlockButton.IsSelected = true;
            // Clicking this does not toggle anything; it asks for the master PIN in a separate
            // popup.
            _unlockButton.Clicked += UnlockButtonClickedHandler;

            _nameLabelAndUnlockButton = new Row(_nameLabel, _unlockButton);

            _nameEntry = new NameEntry();
            // Both entries share these handlers, so the popup reacts to the on-screen keyboard
            // through OnKeyboardShow and OnKeyboardHide.
            _nameEntry.Focused += FocusedHandler;
            _nameEntry.Unfocused += UnfocusedHandler;

            _lockButton = new SelmerelImageButton("ic_action_secure.png");
            _lockButton.Clicked += LockButtonClickedHandler;

            _nameEntryAndLockButton = new Row(_nameEntry, _lockButton);

            _tempNameLabel = new NameLabel()
            {
                Text = LocalizationTodo.TODO("Temporary name:")
            };

            _tempNameEntry = new NameEntry();
            _tempNameEntry.Focused += FocusedHandler;
            _tempNameEntry.Unfocused += UnfocusedHandler;

            _deleteTempNameButton = new SelmerelImageButton("ic_action_discard.png");
            _deleteTempNameButton.Clicked += DeleteTempNameButtonClickedHandler;

            _tempNameEntryAndDeleteTempNameButton = new Row(_tempNameEntry, _deleteTempNameButton);

            // Master Pin
            _masterPinLabel = new NameLabel
            {
                Text = $"{Localization.Current.lights_current_master_pin}:",
                FontSize = App.Sizes.Small,
            };

            // Accepts any non-negative long; OkHandler reads its Value only when a lock is
            // requested.
            _masterPin = new SelmerelLongEntry(0, long.MaxValue);

            StackLayout columns = new StackLayout();

            // Every row is added here once; Refresh hides and shows rows instead of adding or
            // removing them, so this order fixes the layout.
            columns.Children.Add(descriptionLabel);
            columns.Children.Add(_lockedNameLabel);
            columns.Children.Add(_nameLabelAndUnlockButton);
            columns.Children.Add(_nameEntryAndLockButton);
            columns.Children.Add(_tempNameLabel);
            columns.Children.Add(_tempNameEntryAndDeleteTempNameButton);
            columns.Children.Add(_masterPinLabel);
            columns.Children.Add(_masterPin);

            Content = columns;

            this.AddButton(Localization.Current.general_cancel, CancelHandler);
            this.AddButton(Localization.Current.general_ok, OkHandler);

            // Created after the views because the helper keeps this popup to read _light and to
            // call OnAck17.
            _ack17 = new Ack17Helper(this);

            // Running Refresh here sets visibility and _originalEntryText before the popup
            // appears, so OK works even if polling never reports back.
            Refresh();
        }

        private void UnfocusedHandler(object sender, FocusEventArgs e)
        {
            OnKeyboardHide();
        }

        private void FocusedHandler(object sender, FocusEventArgs e)
        {
            OnKeyboardShow();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // StartAck17 starts polling only for a locked name; OnDisappearing stops it, which
            // also lowers the service's HighPriority flag.
            StartAck17();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            StopAck17();
        }

#region Ack17

        /// <summary>
        /// Invoked from the helper's timer callback; Refresh2 touches views, so it is posted to the
        /// main thread.
        /// </summary>
        private void OnAck17()
        {
            Device.BeginInvokeOnMainThread(Refresh2);
        }

        /// <summary>
        /// Updates only the locked-name label, and only when a temporary name is set, because then
        /// _nameLabel shows the locked name rather than the light's current Name; it stays empty
        /// until LockedNameReceived is true.
        /// </summary>
        private void Refresh2()
        {
            bool tempName = _light.IsTemporaryName;
            bool receivedLockedName = _light.LockedNameReceived;

            if (tempName)
            {
                _nameLabel.Text = receivedLockedName ? _light.LockedName : "";
            }
        }

#endregion

        /// <summary>
        /// Example: a locked light whose temporary name is "Kitchen tmp", before the locked name
        /// arrives, shows the name row with an empty label, the temporary entry holding "Kitchen
        /// tmp" with its delete button, and hides the editable row, so _originalEntryText becomes
        /// "Kitchen tmp".
        /// </summary>
        private void Refresh()
        {
            bool locked = _light.NameIsLocked;

            if (locked) // Locked -> Force unlocked button
            {
                // A locked name cannot be locked again, so the toggle is cleared; this hides the
                // PIN row and makes OkHandler send locked as false.
                _lockButton.IsSelected = false;
            }

            bool lockSelected = _lockButton.IsSelected;
            bool lockedNameReceived = _light.LockedNameReceived;
            bool tempName = _light.IsTemporaryName;

            if (tempName && !_tempNameSupported) // shouldn't happen
            {
                // The flag is treated as false for this refresh, and the debugger breaks if one is
                // attached.
                tempName = false;
                System.Diagnostics.Debugger.Break();
            }

            _nameEntryAndLockButton.IsVisible = !locked;
            _lockedNameLabel.IsVisible = _nameLabelAndUnlockButton.IsVisible = locked;
            // Uses & on two bools, which gives the same result as && here.
            _tempNameLabel.IsVisible = _tempNameEntryAndDeleteTempNameButton.IsVisible = _tempNameSupported & locked;
            _masterPinLabel.IsVisible = _masterPin.IsVisible = lockSelected;

            if (locked)
            {
                _deleteTempNameButton.IsVisible = tempName;

                if (tempName)
                {
                    _nameLabel.Text = lockedNameReceived ? _light.LockedName : "";
                    _tempNameEntry.Text = _light.Name;
                }
                else
                {
                    _nameLabel.Text = _light.Name;
                    _tempNameEntry.Text = "";
                }
            }
            else
            {
                // A null name becomes "", so the later comparison in OkHandler has text to
                // compare.
                _nameEntry.Text = _light.Name ?? "";
            }

            // This matches OkHandler's choice, so the baseline and the submitted text come from
            // the same entry.
            NameEntry entry = _tempNameEntryAndDeleteTempNameButton.IsVisible ? _tempNameEntry : _nameEntry;
            _originalEntryText = entry.Text;
        }

        private void LockButtonClickedHandler()
        {
            // Only the UI changes here; nothing is sent until OK.
            _lockButton.IsSelected = !_lockButton.IsSelected;
            _masterPinLabel.IsVisible = _masterPin.IsVisible = _lockButton.IsSelected;
        }

        private async void UnlockButtonClickedHandler()
        {
            // Unlocking is refused while a temporary name exists; the user must delete it first
            // with the discard button.
            if (_light.IsTemporaryName)
            {
                await App.CurrentPage.DisplayAlert(LocalizationTodo.TODO("To unlock the locked name temporary name must be deleted first."));
                return;
            }

            const long MIN_PIN = 0;

            LongValueEntryPopup popup = new LongValueEntryPopup(null, MIN_PIN, long.MaxValue)
            {
                Title = LocalizationTodo.TODO("Unlock Locked Name"),
                Message = LocalizationTodo.TODO("Enter the MasterPIN to unlock the name:")
            };

            PopupResult result = await popup.Show(App.CurrentPage);
            if (result != PopupResult.OK)
            {
                return;
            }

            long masterPin = popup.Result;

            // With temporary names supported and the name locked, the stored LockedName is sent;
            // if polling has not delivered it yet it is null and the unlock fails with an alert
            // instead of sending.
            string name = _tempNameSupported && _light.NameIsLocked ? _light.LockedName : _light.Name;
            if (name == null)
            {
                await App.CurrentPage.DisplayAlert(Localization.Current.general_failed);
                return;
            }

            // Sent as a permanent, unlocked name with the entered PIN; if this succeeds the popup
            // has already closed, and otherwise Refresh redraws from the light's current state.
            await SendCommand(name, false, false, masterPin);
            Refresh();
        }

        private async void DeleteTempNameButtonClickedHandler()
        {
            // Deletion is expressed as an empty temporary name with PIN 0; the worker treats it as
            // done once the light reports no temporary name and is still locked.
            await SendCommand("", true, false, 0);
            Refresh();
        }

        private void CancelHandler(object sender, System.EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        private void OkHandler(object sender, System.EventArgs e)
        {
            bool tempNameVisible = _tempNameEntryAndDeleteTempNameButton.IsVisible;
            bool locked = _lockButton.IsSelected;

            NameEntry entry = tempNameVisible ? _tempNameEntry : _nameEntry;
            string name = entry.Text;

            bool nameChanged = !name.Equals(_originalEntryText);
            // True only when the light is unlocked and the lock toggle is selected, that is, when
            // a lock is being requested.
            bool unlocking = !_light.NameIsLocked && locked;

            // Example: the entry still reads "Hall" and the toggle is clear, so the popup closes
            // as Cancel and no command is sent.
            if (!nameChanged && !unlocking)
            {
                PopupResult = PopupResult.Cancel;
                Close();
                return;
            }

            long masterPin = _masterPin.Value;

            // A PIN is only meaningful with a lock request, so any other PIN is forced to 0, after
            // a debugger break if one is attached.
            if (!locked && masterPin != 0) // should never happen
            {
                System.Diagnostics.Debugger.Break();
                masterPin = 0;
            }

            // The temporary flag follows whichever entry was edited, so a locked light always gets
            // a temporary-name request from this path.
            SendCommand(name, tempNameVisible, locked, masterPin);
        }

        /// <summary>
        /// Polling is paused while the change runs. On success the popup closes with OK; on failure
        /// StartAck17 resumes polling only if the name is still locked, and the popup stays open.
        /// </summary>
        private async Task SendCommand(string name, bool isTemporaryName, bool locked, long masterPin)
        {
            StopAck17();

            LightChangeNameItem item = new LightChangeNameItem(_light, name, isTemporaryName, locked, masterPin);
            bool result = await LightChangeNameHelper.Run(new[] { item }, false);

            if (result)
            {
                PopupResult = PopupResult.OK;
                Close();
            }
            else
            {
                StartAck17();
            }
        }

        /// <summary>
        /// Unlocked names have no locked name to fetch, so no polling and no HighPriority are
        /// started for them.
        /// </summary>
        private void StartAck17()
        {
            if (_light.NameIsLocked)
            {
                _ack17.Start();
            }
        }

        private void StopAck17()
        {
            _ack17.Stop();
        }

#region Internal classes

        /// <summary>
        /// Two-column grid with one row: the left view takes the remaining width, and the right
        /// view gets a StandardHeight-wide cell.
        /// </summary>
        private class Row : Grid
        {
            public Row(View left, View right)
            {
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() { Width = GridLength.Star }, new ColumnDefinition() { Width = App.Sizes.StandardHeight },
                };
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition() { Height = App.Sizes.StandardHeight },
                };
                this.Children.Add(left);
                this.Children.Add(right, 1, 0);
            }
        }

        private class NameEntry: SelmerelEntry
        {
            public NameEntry()
            {
                // Caps typed names at 44 characters.
                MaxLength = 44;
                SelectAllOnFocus = true;
                
                TextColor = App.Colors.TextColor;
            }
        }

        private class NameLabel: SelmerelLabel
        {
            public NameLabel()
            {
                TextColor = App.Colors.TextColor;
                VerticalOptions = LayoutOptions.Center;
            }
        }

        /// <summary>
        /// Polls the light until its locked name is known. While active it keeps the service's
        /// HighPriority flag raised, and each query reschedules the timer, so queries repeat until
        /// the name arrives or Stop is called.
        /// </summary>
        private class Ack17Helper
        {
            private const string TAG = "LightChangeName/Ack17Helper";
            private readonly SelmerelTimer _timer;
            private int _count;
            private readonly LightChangeNamePopup _parent;

            public Ack17Helper(LightChangeNamePopup parent)
            {
                _parent = parent;
                _timer = new SelmerelTimer(TimerHandler, -1, -1);
            }

            public void Start()
            {
                Logger.Info(TAG);

                App.Current.Service.HighPriority = true;

                StartTimer();
            }

            public void Stop()
            {
                Logger.Info(TAG);

                App.Current.Service.HighPriority = false;

                StopTimer();
            }

            private void StartTimer()
            {
                Logger.Info(TAG);

                const int FIRST_MS = 1 * 1000;
                // Each call schedules a firing after one second; TimerHandler calls this again
                // after each query, which keeps the one-second spacing.
                _timer.Change(FIRST_MS, -1);
            }

            private void StopTimer()
            {
                Logger.Info(TAG);

                _timer.Stop();
            }

            /// <summary>
            /// Each tick either finishes, because the locked name has been received or the
            /// simulation has run more than three ticks, or sends one query for attribute
            /// ATTRIB_LOCKED_NAME and schedules the next tick.
            /// </summary>
            private void TimerHandler(object state)
            {
                Logger.Info(TAG, $"_count:{_count}");

                const int GET_ATTRIB = 603;
                const int ATTRIB_LOCKED_NAME = 17;

                ILight light = _parent._light;

                _count++;

                // Simulation
                if (AppVersion.Simulation && _count > 3)
                {
                    if (light.NameIsLocked)
                    {
                        light.LockedNameReceived = true;
                        light.LockedName = light.Name + "_locked";
                    }
                    OnFinished();
                    return;
                }

                // Once the flag is set, the timer is not rescheduled, so polling ends here.
                if (light.LockedNameReceived)
                {
                    OnFinished();
                    return;
                }

                ITarget target = TargetFactory.Create(light.Uuid);

                BoxCommand command = new BoxCommand(); // Some lights don't respond without the addressing
                command.AddTarget(target);
                // Formats the attribute number as two uppercase hex digits, so 17 is sent as "11".
                command.AddParam(GET_ATTRIB, string.Format("{0:X2}", ATTRIB_LOCKED_NAME));

                App.Current.Service.SendCommand(command, true, 0);

                StartTimer();
            }

            private void OnFinished()
            {
                Logger.Info(TAG);

                // Hands control back to the popup, which refreshes the label on the main thread.
                _parent.OnAck17();
            }
        }

#endregion
    }
}
