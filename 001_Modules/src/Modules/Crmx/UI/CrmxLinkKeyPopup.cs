/*
 * Edits the CRMX link settings: an 8-digit link key, a Classic or CRMX² mode switch, and one of
 * eight universes. The key is typed into an invisible masked numeric entry and shown through a
 * label bound to that entry's text, and tapping the label focuses the entry. ValidateUniverse runs
 * at start and on every mode toggle. OK checks the key and the even-universe rule, stores all
 * three values in SelmerelPref and closes with OK. Cancel closes with Canceled, and the optional
 * don't-link button closes with Closed.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;

namespace JaldaLin
{
    public class CrmxLinkKeyPopup : CrmxEntryPopup
    {
        private readonly MaskedSelmerelEntry _key;
        private readonly SwitchButton _mode;
        private readonly Dictionary<int, IRadioButton> _universeButtons;
        private readonly RadioGroup<int, IRadioButton> _universeRadioGroup;

        public CrmxLinkKeyPopup(string key, bool mode, int universe, bool dmx)
        {
            Title = "Link by LINK KEY";

            var root = new Grid();
            root.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
            };

            var keyLabelLabel = new SelmerelLabel { Text = "LINK KEY:" };
            root.Children_Add(keyLabelLabel, 0, 0);

            // Fully transparent and not hit-testable, so it takes keystrokes only after the label
            // tap focuses it. The visible text comes from the bound label.
            _key = AddEntry<MaskedSelmerelEntry>(new MaskedSelmerelEntry
            {
                Keyboard = Keyboard.Numeric,
                MaxInputLength = 8,
                Mask = "**** ****",
                UnMaskedCharacter = '*',
                InputPlaceholder = '.',
                BackgroundColor = Colors.Transparent,
                TextColor = Colors.Transparent,
                PlaceholderColor = Colors.Transparent,
                Opacity = 0,
                IsVisible = true,
                InputTransparent = true
            });

            var keyClickGestureRecognizer = new TapGestureRecognizer();
            keyClickGestureRecognizer.Tapped += (sender, args) => _key.Focus();

            var keyLabel = new SelmerelLabel
            {
                GestureRecognizers = { keyClickGestureRecognizer },
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                InputTransparent = false,
                FontFamily = SystemInfo.Current.IsAndroid ? "monospace" : "courier",
            }.Bind(Label.TextProperty, nameof(Entry.Text), source: _key);
            // Both views share row 1. The label is added later, so it is drawn over the entry.
            root.Children_Add(_key, 0, 1);
            root.Children_Add(keyLabel, 0, 1);

            var modeLabel = new SelmerelLabel { Text = "Mode:" };
            root.Children_Add(modeLabel, 0, 2);
            _mode = new SwitchButton(offText: "CRMX Classic", onText: "CRMX²");
            root.Children_Add(_mode, 0, 3);

            _universeButtons = new Dictionary<int, IRadioButton>();
            // Universes 0 to 7, named by CrmxTools.
            for (var i = 0; i < 8; i++)
                _universeButtons.Add(i, new TextRadioButton { Text = CrmxTools.GetLumenRadioUniverseName(i) });

            _universeRadioGroup = new RadioGroup<int, IRadioButton>
            {
                Buttons = _universeButtons
            };
            
            var universeGrid = new Grid { ColumnSpacing = SelmerelSizes.Spacing };
            foreach (var kv in _universeButtons)
            {
                var button = (TextRadioButton)kv.Value;
                // One equal-width column per button, with the dictionary key as the column index.
                universeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                universeGrid.Children_Add(button, kv.Key, 0);
            }
            root.Children_Add(universeGrid, 0, 4);

            // Initial values are set before Toggled is subscribed, so setting them does not fire
            // the handler. ValidateUniverse is called once by hand right after.
            _key.SetInputValue(key);
            _mode.IsToggled = mode;
            _universeRadioGroup.Value = universe;

            _mode.Toggled += ModeToggledHandler;
            ValidateUniverse();

            Content = root;

            AddButton(Localization.Current.general_cancel, CancelHandler);
            AddButton(Localization.Current.general_ok, OkHandler);
            // The don't-link button is shown only when dmx is true.
            if (dmx)
                AddButton(Localization.Current.todo_crmx_dont_link, DoNotLinkHandler);
        }
        
        private void ValidateUniverse()
        {
            foreach (var kv in _universeButtons)
            {
                // For example, universe 3 with the mode off (Classic) is disabled. If it was
                // selected, the group falls back to universe 0.
                if (kv.Key % 2 != 0)
                {
                    // FB-12185 - CRMX Classic doesn't work with odd universe number
                    var button = (TextRadioButton)kv.Value;
                    button.IsEnabled = _mode.IsToggled;
                    if (!button.IsEnabled && button.IsSelected)
                        _universeRadioGroup.Value = 0;
                }
            }
        }

        private void ModeToggledHandler(object sender, System.EventArgs e)
        {
            ValidateUniverse();
        }

        private void CancelHandler(object sender, System.EventArgs e)
        {
            PopupResult = PopupResult.Canceled;
            Close();
        }

        private void OkHandler(object sender, System.EventArgs e)
        {
            var keyValue = _key.InputValue;
            // A null parse result is an invalid key. An alert is shown and the popup stays open.
            if (CrmxTools.ParseLinkKey(keyValue) == null)
            {
                SelmerelNavigation.Current.DisplayAlert("Wrong LINK KEY");
                return;
            }

            // Checks the even-universe rule again at confirm time, keeping the popup open when it
            // fails.
            if (!_mode.IsToggled && _universeRadioGroup.Value % 2 != 0)
            {
                // FB-12185 - CRMX Classic doesn't work with odd universe number
                SelmerelNavigation.Current.DisplayAlert("For CRMX Classic Universe number should be even!");
                return;
            }

            // Preferences are written only on this OK path, never on cancel or don't-link.
            SelmerelPref.crmx_link_key = keyValue;
            SelmerelPref.crmx_link_key_mode = _mode.IsToggled;
            SelmerelPref.crmx_link_key_universe = _universeRadioGroup.Value;

            PopupResult = PopupResult.OK;
            Close();
        }

        private void DoNotLinkHandler(object sender, System.EventArgs e)
        {
            PopupResult = PopupResult.Closed;
            Close();
        }

        /// <summary>
        /// These read the live controls, so they reflect whatever was last shown, whatever the
        /// popup result.
        /// </summary>
        public string Key => _key.InputValue;
        public bool Mode => _mode.IsToggled;
        public int Universe => _universeRadioGroup.Value;
    }
}
