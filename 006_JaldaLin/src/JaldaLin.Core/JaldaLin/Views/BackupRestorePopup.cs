/*
 * Builds the restore-options dialog for one backup and turns the user's switches into a
 * BackupConfig. Each option is a Row whose switch, and optional add/overwrite button, flips a flag
 * in the private Data object. The Refresh methods then show or hide the nested option groups and
 * resize the scroll area. OkHandler settles the per-page flags on the view model before closing,
 * and the caller reads GetConfig only after an OK result.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BackupRestorePopup : SelmerelPopup
    {
        /// <summary>
        /// Height of the scroll area while only the warning and the complete-restore switch are
        /// shown.
        /// </summary>
        private static readonly double DefaultHeight = SelmerelSizes.StandardHeight * 2.1;
        private readonly StackLayout _options;
        private readonly StackLayout _programOptions;
        /// <summary>
        /// Stays null when the backup has no program page list, which is why RefreshProgramPages
        /// checks it.
        /// </summary>
        private readonly StackLayout _programPages;

        private readonly Data _data;
        private readonly BackupViewModel _model;
        private readonly ScrollView _scrollView;

        public BackupRestorePopup(BackupViewModel model)
        {
            var margin = new Thickness(10, 0, 0, 0);

            _scrollView = new ScrollView
            {
                HeightRequest = DefaultHeight,
                VerticalOptions = LayoutOptions.Center
            };

            _model = model;
            _data = new Data();

            Title = Localization.Current.backups_restore_headline;

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            _options = new StackLayout
            {
                Margin = margin
            };

            _programOptions = new StackLayout
            {
                Margin = margin
            };

            var label = new SelmerelLabel()
            {
                Text = Localization.Current.backups_restore_warning
            };

            label.TextColor = Color.Silver;
            label.LineBreakMode = LineBreakMode.WordWrap;
            label.VerticalOptions = LayoutOptions.Center;

            stack.Children.Add(label);

            // The first switch chooses between a full restore and the detailed options below it,
            // and RefreshOptions hides or shows those options.
            var programRow = new Row(Localization.Current.backups_restore_complete, _data.RestoreAll, () =>
            {
                _data.RestoreAll = !_data.RestoreAll;
                RefreshOptions();
            });
            
            stack.Children.Add(programRow);

            // The programs row has both a switch and an add/overwrite button. Switching it also
            // shows or hides the page options.
            programRow = new Row(Localization.Current.backups_restore_programs, _data.RestorePrograms,
                () =>
                {
                    _data.RestorePrograms = !_data.RestorePrograms;
                    RefreshProgramOptions();
                }, _data.ReplacePrograms,
                () => { _data.ReplacePrograms = !_data.ReplacePrograms; });

            _options.Children.Add(programRow);

            // Per-page choices are only built when the view model holds a page list.
            if (model.ProgramPages != null)
            {
                programRow = new Row("Restore all Pages", _data.RestoreAllPages,
                    () =>
                {
                    _data.RestoreAllPages = !_data.RestoreAllPages;
                    RefreshProgramPages();
                });

                _programOptions.Children.Add(programRow);
                _programPages = new StackLayout()
                {
                    Margin = margin
                };

                // Each page row toggles RestoreEnabled on the page object it shares with the view
                // model. The choice therefore reaches the config through ProgramPages, not through
                // Data.
                foreach (var programPage in model.ProgramPages)
                {
                    _programPages.Children.Add(new Row(programPage.Name, true,
                            () =>
                            {
                                programPage.RestoreEnabled = !programPage.RestoreEnabled;
                            }));
                }

                _programOptions.Children.Add(_programPages);
                _options.Children.Add(_programOptions);
            }

            programRow = new Row(Localization.Current.backups_restore_targets, _data.RestoreTargets,
                () => { _data.RestoreTargets = !_data.RestoreTargets; }, _data.ReplacePrograms,
                () => { _data.ReplaceTargets = !_data.ReplaceTargets; });

            _options.Children.Add(programRow);

            programRow = new Row(Localization.Current.backups_restore_colors, _data.RestoreColors,
                () => { _data.RestoreColors = !_data.RestoreColors; }, _data.ReplacePrograms,
                () => { _data.ReplaceColors = !_data.ReplaceColors; });

            _options.Children.Add(programRow);

            programRow = new Row(Localization.Current.backups_restore_brightness, _data.RestoreBrightness,
                () => { _data.RestoreBrightness = !_data.RestoreBrightness; });

            _options.Children.Add(programRow);
            
            programRow = new Row(Localization.Current.sidebar_radio_pin, _data.RestorePin,
              () => { _data.RestorePin = !_data.RestorePin; });

            _options.Children.Add(programRow);

            programRow = new Row(Localization.Current.backups_restore_settings, _data.RestoreSettings,
                () => { _data.RestoreSettings = !_data.RestoreSettings; });

            _options.Children.Add(programRow);

            stack.Children.Add(_options);

            // Runs once with the initial Data values so visibility matches the switches before the
            // popup shows. With the defaults, the detailed options start hidden.
            RefreshProgramPages();
            RefreshProgramOptions();
            RefreshOptions();

            _scrollView.Content = stack;
            Content = _scrollView;

            AddButton(Localization.Current.general_cancel, CancelHandler);
            AddButton(Localization.Current.general_ok, OkHandler);
        }

        private void RefreshProgramPages()
        {
            if (_programPages != null)
            {
                // The page list shows only when detailed options are in use, Programs is on and
                // "Restore all Pages" is off.
                _programPages.IsVisible = _data.RestoreAll == false && _data.RestorePrograms && !_data.RestoreAllPages;
            }
        }

        private void RefreshProgramOptions()
        {
            // _programOptions always exists, even without pages. Hiding this group changes the
            // inner list's condition, so the pages are refreshed too.
            _programOptions.IsVisible = _data.RestoreAll == false && _data.RestorePrograms;
            RefreshProgramPages();
        }

        private void RefreshOptions()
        {
            // A full restore needs only the short area of 2.1 standard heights. Detailed options
            // get 9 standard heights and scroll beyond that.
            var height = _data.RestoreAll ? DefaultHeight : SelmerelSizes.StandardHeight * 9;
            _scrollView.HeightRequest = height;
            _options.IsVisible = _data.RestoreAll == false;
        }

        private void OkHandler(object sender, EventArgs e)
        {

            if (_model.ProgramPages != null)
            {
                // When all pages or everything is chosen, every page is enabled whatever its own
                // switch says, since those page rows are hidden in that case.
                if (_data.RestoreAllPages || _data.RestoreAll)
                {
                    _model.ProgramPages.ForEach(x => x.RestoreEnabled = true);
                }
            }

            PopupResult = PopupResult.OK;
            Close();
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        /// <summary>
        /// Turns the flags into bit masks. With RestoreAll, both masks stay 0xffff, with all of the
        /// low 16 bits set. Otherwise each switched-on option ORs in its flag: Programs and Colors
        /// on gives Programs | Colors for loading. Only Programs, Targets and Colors can add
        /// overwrite bits.
        /// </summary>
        public BackupConfig GetConfig()
        {
            var loadMode = 0xffff;
            var overwriteMode = 0xffff;

            if (_data.RestoreAll == false)
            {
                loadMode = 0;
                overwriteMode = 0;
                loadMode |= _data.RestorePrograms ? (int) BackupLoadMode.Programs : 0;
                loadMode |= _data.RestoreTargets ? (int) BackupLoadMode.Targets : 0;
                loadMode |= _data.RestoreColors ? (int) BackupLoadMode.Colors : 0;
                loadMode |= _data.RestoreBrightness ? (int) BackupLoadMode.LedBrightness : 0;
                loadMode |= _data.RestorePin ? (int)BackupLoadMode.LedPins : 0;
                loadMode |= _data.RestoreSettings ? (int) BackupLoadMode.Settings : 0;

                overwriteMode |= _data.ReplacePrograms ? (int) BackupOverwriteMode.Programs : 0;
                overwriteMode |= _data.ReplaceTargets ? (int) BackupOverwriteMode.Targets : 0;
                overwriteMode |= _data.ReplaceColors ? (int) BackupOverwriteMode.Colors : 0;
            }

            return new BackupConfig()
            {
                LoadMode = (BackupMode)loadMode,
                OverwriteMode = (BackupMode)overwriteMode,
                ProgramPages = _model.ProgramPages
            };
        }

        /// <summary>
        /// One option line in a three-column grid sized 2:5:4, holding a switch, a label and an
        /// optional add/overwrite button. Without replaceChanged, the label spans the last two
        /// columns.
        /// </summary>
        private class Row : Grid
        {
            public Row(string text, bool isToggled, Action toggled, bool replace = false,
                Action replaceChanged = null)
            {
                ColumnDefinitions.Add(new ColumnDefinition() {Width = new GridLength(2, GridUnitType.Star)});
                ColumnDefinitions.Add(new ColumnDefinition() {Width = new GridLength(5, GridUnitType.Star)});
                ColumnDefinitions.Add(new ColumnDefinition() {Width = new GridLength(4, GridUnitType.Star)});

                // Declared before the Toggled handler so the lambda can use it. It stays null for
                // rows without a button, and the handler checks for that.
                TextButton button = null;
                var control = new SelmerelSwitch {IsToggled = isToggled, HeightRequest = SelmerelSizes.StandardHeight};
                // Switching off hides the button. The button text is refreshed before the caller's
                // toggled callback runs.
                control.Toggled += (a, b) =>
                {
                    if (button != null)
                    {
                        button.IsVisible = control.IsToggled;
                        button.Text = replace
                            ? Localization.Current.backups_restore_overwrite
                            : Localization.Current.backups_restore_add;
                    }


                    toggled();
                };

                Children.Add(control);

                var label = new SelmerelLabel()
                {
                    Text = text,
                    VerticalOptions = LayoutOptions.Center
                };

                label.TextColor = Color.White;

                Children.Add(label, 1, 0);

                if (replaceChanged == null)
                {
                    SetColumnSpan(label, 2);
                }
                else
                {
                    button = new TextButton();
                    button.IsVisible = control.IsToggled;
                    button.Text = replace ? Localization.Current.backups_restore_overwrite : Localization.Current.backups_restore_add;

                    button.Clicked += (a, b) =>
                    {
                        // replace is the row's own copy of the flag, flipped here alongside the
                        // caller's Data flag through replaceChanged.
                        replace = !replace;
                        button.IsVisible = control.IsToggled;
                        button.Text = replace
                            ? Localization.Current.backups_restore_overwrite
                            : Localization.Current.backups_restore_add;
                        replaceChanged();
                    };

                    Children.Add(button, 2, 0);
                }
            }
        }

        /// <summary>
        /// Mutable option state shared by the row callbacks, the Refresh methods and GetConfig.
        /// RestoreAll and RestoreAllPages start true and every other flag starts false.
        /// </summary>
        private class Data
        {
            public bool RestoreAll = true;
            public bool RestorePrograms;
            public bool RestoreTargets;
            public bool RestoreColors;
            public bool RestoreBrightness;
            public bool RestorePin;
            public bool RestoreSettings;
            public bool RestoreAllPages = true;

            public bool ReplacePrograms;
            public bool ReplaceTargets;
            public bool ReplaceColors;
        }
    }
}
