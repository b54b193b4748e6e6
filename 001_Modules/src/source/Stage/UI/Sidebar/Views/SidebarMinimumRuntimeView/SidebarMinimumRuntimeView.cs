/*
 * Shows a runtime picker with two switches beneath it: one allows seamless runtime values and one
 * sends the runtime to all lights. Picking a value stores it and sends it straight away. The
 * seamless switch ignores direct input; a box laid over it catches taps and asks for confirmation
 * before turning seamless mode on. Turning seamless on or off swaps which value list the picker
 * offers. Refresh reloads every control from the stored preferences.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SidebarMinimumRuntimeView : Grid, ISidebarView
    {
        readonly RuntimeScroller _scroller;
        readonly Label _seamlessLabel;
        readonly Switch _seamlessSwitch;
        readonly BoxView _seamlessTouchBox;
        readonly Switch _sendToAllLightsSwitch;

        public SidebarMinimumRuntimeView()
        {
            ColumnSpacing = SelmerelSizes.Spacing;
            Padding = new Thickness(0, SelmerelSizes.Spacing);
            RowSpacing = SelmerelSizes.Spacing;
            // There are four rows: the picker, the seamless row, the send-to-all row and a
            // description. The first and third rows use the standard height, and the other two
            // size to their content.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = SelmerelSizes.StandardHeight },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = SelmerelSizes.StandardHeight },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
            };
            // The switches go in the narrow 35% column and their labels in the 65% column. The
            // picker and the description span both columns.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(0.65, GridUnitType.Star) }
            };
            _scroller = new RuntimeScroller
            {
                TapEnabled = true,
                TextColor = Colors.Black,
                PickerWidth = SelmerelSizes.RuntimePicker,
                VisibleItemsCount = 10
            };
            // Each change of selection stores the runtime and sends it at once (see
            // ScrollerSelectionChangedHandler).
            _scroller.SelectionChanged += ScrollerSelectionChangedHandler;

            _seamlessSwitch = GetSwitch(PowerSchemePref.IsSeamlessModeEnabled);
            // The switch ignores input, so its state changes only through
            // SeamlessSwitchTouchHandler, which can ask for confirmation first.
            _seamlessSwitch.InputTransparent = true;
            _seamlessLabel = GetLabel(Localization.Current.sidebar_allow_seamless_runtime);
            _seamlessLabel.HeightRequest = SelmerelSizes.StandardHeight;
            _seamlessSwitch.HeightRequest = SelmerelSizes.StandardHeight;

            // This box sits in the same cell as the seamless switch, so its touch effect receives
            // the taps meant for the switch.
            _seamlessTouchBox = new BoxView();
            var seamlessSwitchTouchEffect = new TouchEffect();
            seamlessSwitchTouchEffect.TouchAction += SeamlessSwitchTouchHandler;
            _seamlessTouchBox.Effects.Add(seamlessSwitchTouchEffect);

            _sendToAllLightsSwitch = GetSwitch(
                SelmerelPref.runtime_send_to_all,
                SendToAllSwitchToggledHandler
            );
            _sendToAllLightsSwitch.HorizontalOptions = LayoutOptions.Start;

            var sendToAllLightsLabel = GetLabel(Localization.Current.sidebar_send_to_all_lights);
            var runtimeDescLabel = GetLabel(Localization.Current.sidebar_runtime_desc);

            this.Children_Add(_scroller, 0, 0);
            this.Children_Add(_seamlessSwitch, 0, 1);
            // The touch box is added after the switch in cell (0,1), so it lies on top of it.
            this.Children_Add(_seamlessTouchBox, 0, 1);
            this.Children_Add(_seamlessLabel, 1, 1);
            this.Children_Add(_sendToAllLightsSwitch, 0, 2);
            this.Children_Add(sendToAllLightsLabel, 1, 2);
            this.Children_Add(runtimeDescLabel, 0, 3);

            SetColumnSpan(_scroller, 2);
            SetColumnSpan(runtimeDescLabel, 2);

            Refresh();
        }

        /// <summary>
        /// Acts only when the touch is released. Enabling seamless mode needs an OK in a
        /// confirmation dialog, while disabling happens at once. In every released case the
        /// picker's value list is rebuilt afterwards.
        /// </summary>
        private async void SeamlessSwitchTouchHandler(object sender, TouchActionEventArgs args)
        {
            if (args.Type != TouchActionType.Released)
            {
                return;
            }

            if (!PowerSchemePref.IsSeamlessModeEnabled)
            {
                bool isConfirm = await SelmerelNavigation.Current.CreateAlert()
                    .SetMessage(Localization.Current.seamless_dialog_description)
                    .DisplayConfirmationOkCancel();

                if (isConfirm)
                {
                    PowerSchemePref.IsSeamlessModeEnabled = true;
                    _seamlessSwitch.IsToggled = true;
                }
            }
            else
            {
                PowerSchemePref.IsSeamlessModeEnabled = false;
                _seamlessSwitch.IsToggled = false;
            }

            RefreshPicker();
        }

        private Label GetLabel(string text)
        {
            var desc = new SidebarDescriptionLabel
            {
                Text = text
            };
            return desc;
        }

        private Switch GetSwitch(bool isToggled, EventHandler<ToggledEventArgs> handler = null)
        {
            var s = new SelmerelSwitch
            {
                IsToggled = isToggled,
                HorizontalOptions = LayoutOptions.End
            };

            if (handler != null)
            {
                s.Toggled += handler;
            }

            return s;
        }

        /// <summary>
        /// The send-to-all switch's current state is passed with each send, so it decides whether
        /// the runtime goes to every light.
        /// </summary>
        private void ScrollerSelectionChangedHandler()
        {
            PowerSchemePref.SetRuntime(_scroller.SelectedValue);
            PowerSchemeSender.SendRuntime(_sendToAllLightsSwitch.IsToggled);
        }

        private static void SendToAllSwitchToggledHandler(object sender, ToggledEventArgs e)
        {
            SelmerelPref.runtime_send_to_all = e.Value;
        }

        public void Refresh()
        {
            RefreshPicker();

            _sendToAllLightsSwitch.IsToggled = SelmerelPref.runtime_send_to_all;

            // With talkbackplus on, the seamless label, switch and touch box are all hidden.
            _seamlessLabel.IsVisible = !SelmerelPref.talkbackplus;
            _seamlessSwitch.IsVisible = !SelmerelPref.talkbackplus;
            _seamlessTouchBox.IsVisible = !SelmerelPref.talkbackplus;
        }

        /// <summary>
        /// The picker is enabled only while the system is online. The stored runtime is read first,
        /// then the value list (seamless or old) is set, and the stored runtime is selected again
        /// in the new list.
        /// </summary>
        private void RefreshPicker()
        {
            _scroller.IsEnabled = SystemInfo.Current.IsOnline;
            int selectedValue = (int)PowerSchemePref.GetRuntime();

            int[] data = PowerSchemePref.IsSeamlessModeEnabled ?
            Runtime.GetRuntimeValuesSeamless() : Runtime.GetRuntimeValuesOld();

            _scroller.Data = data;
            _scroller.SelectedValue = selectedValue;
        }
    }
}
