/*
 * Lets the user set the theft alarm options: siren mode, sensitivity, when the alarm becomes
 * permanent and whether lights blink. The constructor builds a five-row grid and then loads the
 * stored preferences into the controls. Cancel closes with a Cancel result and saves nothing. OK
 * writes every option plus the armed flag to SelmerelPref and closes with OK, which
 * SidebarAllLightsActionsView checks before sending the arm command.
 */
using Xamarin.Forms;

namespace JaldaLin {
    public class TheftAlarmPopup : SelmerelPopup {
        private readonly TextRadioButton _sirenOffButton, _sirenOnButton, _sirenDelayButton;
        /// <summary>
        /// Maps each stored siren value to its radio button, so reading or setting Value chooses
        /// among the three.
        /// </summary>
        private readonly RadioGroup<int, TextRadioButton> _sirenGroup;

        private readonly DoubleLabel _sensitivityLabel;
        private readonly CustomSlider _sensitivitySlider;

        private readonly Label _permanentLabel;
        private readonly SwitchButton _permanentButton;

        private readonly Label _blinkLabel;
        private readonly Switch _blinkSwitch;

        public TheftAlarmPopup() {
            WidthRequest = SelmerelSizes.MaxPopupWidth;
            Title = Localization.Current.theft_alarm_title;

            // Columns come from the children: labels use columns 0 and 1 and controls use columns
            // 2 to 5, giving six in all.
            Grid grid = new Grid {
                RowSpacing = SelmerelSizes.Small,
                ColumnSpacing = SelmerelSizes.Small,
                RowDefinitions = {
                    new RowDefinition{ Height = new GridLength(SelmerelSizes.StandardHeight) },
                    new RowDefinition{ Height = new GridLength(SelmerelSizes.StandardHeight) },
                    new RowDefinition{ Height = new GridLength(SelmerelSizes.StandardHeight) },
                    new RowDefinition{ Height = new GridLength(SelmerelSizes.StandardHeight) },
                    new RowDefinition{ Height = new GridLength(SelmerelSizes.StandardHeight) },
                }
            };

            // siren
            SelmerelLabel sirenLabel = new SelmerelLabel {
                Text = Localization.Current.theft_alarm_siren,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Added without a position, so it sits in row 0, column 0.
            grid.Children.Add(sirenLabel);
            Grid.SetColumnSpan(sirenLabel, 2);

            // This starting selection is replaced when the stored siren state is loaded at the end
            // of the constructor.
            _sirenOffButton = new TextRadioButton { Text = Localization.Current.general_off, IsSelected = true };
            grid.Children.Add(_sirenOffButton, 2, 0);
            Grid.SetColumnSpan(_sirenOffButton, 2);

            _sirenOnButton = new TextRadioButton { Text = Localization.Current.general_on, IsSelected = false };
            grid.Children.Add(_sirenOnButton, 4, 0);
            Grid.SetColumnSpan(_sirenOnButton, 2);

            _sirenDelayButton = new TextRadioButton { Text = Localization.Current.theft_alarm_siren_delayed, IsSelected = false };
            grid.Children.Add(_sirenDelayButton, 2, 1);
            Grid.SetColumnSpan(_sirenDelayButton, 4);

            // Keys are the integer values cast to and from silent_state_t: 2 selects off, 0
            // selects on and 1 selects delayed.
            _sirenGroup = new RadioGroup<int, TextRadioButton> {
                Buttons = new System.Collections.Generic.Dictionary<int, TextRadioButton> { // the live group loads its buttons in the setter
                    { 2, _sirenOffButton },
                    { 0, _sirenOnButton },
                    { 1, _sirenDelayButton }
                }
            };

            _sensitivityLabel = new DoubleLabel {
                TextColor = Color.White,
                Text = Localization.Current.theft_alarm_sensitivity,
                VerticalTextAlignment = TextAlignment.Center,
                DetailColor = Color.White
            };
            grid.Children.Add(_sensitivityLabel, 0, 2);
            Grid.SetColumnSpan(_sensitivityLabel, 2);

            // Range is -3 to 1; both the label and the saved preference use the value truncated to
            // a whole number.
            _sensitivitySlider = new CustomSlider {
                Minimum = -3,
                Maximum = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            _sensitivitySlider.ValueChanged += SensitivitySliderValueChangedHandler;
            grid.Children.Add(_sensitivitySlider, 2, 2);
            Grid.SetColumnSpan(_sensitivitySlider, 4);

            _permanentLabel = new SelmerelLabel {
                LineBreakMode = LineBreakMode.WordWrap,
                Text = Localization.Current.theft_alarm_permanent,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            grid.Children.Add(_permanentLabel, 0, 3);
            Grid.SetColumnSpan(_permanentLabel, 2);

            _permanentButton = new SwitchButton(Localization.Current.theft_alarm_permanent_never, Localization.Current.theft_alarm_permanent_after2mins);
            grid.Children.Add(_permanentButton, 2, 3);
            Grid.SetColumnSpan(_permanentButton, 4);

            //blink
            StackLayout stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            _blinkSwitch = new SelmerelSwitch();
            stackLayout.Children.Add(_blinkSwitch);
            _blinkLabel = new SelmerelLabel {
                Text = Localization.Current.theft_alarm_blink,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            stackLayout.Children.Add(_blinkLabel);
            // The blink switch and its label sit together in row 4, across all six columns.
            grid.Children.Add(stackLayout, 0, 4);
            Grid.SetColumnSpan(stackLayout, 6);

            Content = grid;
            AddButton(Localization.Current.general_cancel, CancelHandler);
            AddButton(Localization.Current.general_ok, OkHandler);

            // The change handler is already attached, so loading the stored sensitivity may
            // refresh the label. The explicit update below covers a stored value that raises no
            // change event.
            _sirenGroup.Value = (int)SelmerelPref.alarm_siren_state;
            _sensitivitySlider.Value = SelmerelPref.alarm_sensitivity;
            _permanentButton.IsToggled = SelmerelPref.alarm_permanent;
            _blinkSwitch.IsToggled = SelmerelPref.alarm_blink;

            UpdateSensitivityLabelDetail();
        }

        /// <summary>
        /// The cast truncates toward zero and positive values get a plus sign: 1 shows "+1", 0
        /// shows "0" and -2.7 shows "-2".
        /// </summary>
        private void UpdateSensitivityLabelDetail() {
            int value = (int)_sensitivitySlider.Value;
            _sensitivityLabel.Detail = $"{(value > 0 ? "+" : "")}{value}";
        }

        private void SensitivitySliderValueChangedHandler(object sender, double e) {
            UpdateSensitivityLabelDetail();
        }

        /// <summary>
        /// Leaves all preferences as they were.
        /// </summary>
        private void CancelHandler(object sender, System.EventArgs e) {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        /// <summary>
        /// Saves the control values even when they are unchanged, and marks the alarm armed before
        /// any command is sent; the caller sends the command after seeing OK.
        /// </summary>
        private void OkHandler(object sender, System.EventArgs e) {
            SelmerelPref.alarm_armed = true;
            SelmerelPref.alarm_siren_state = (silent_state_t)_sirenGroup.Value;
            // Truncated the same way as the label, so the stored value matches what was shown.
            SelmerelPref.alarm_sensitivity = (int)_sensitivitySlider.Value;
            SelmerelPref.alarm_permanent = _permanentButton.IsToggled;
            SelmerelPref.alarm_blink = _blinkSwitch.IsToggled;

            PopupResult = PopupResult.OK;
            Close();
        }
    }
}
