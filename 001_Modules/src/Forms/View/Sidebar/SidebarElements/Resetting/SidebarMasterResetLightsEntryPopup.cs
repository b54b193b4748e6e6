/*
 * A two-step popup for a master reset of lights. The user enters a master PIN, and confirming
 * replaces the form with a progress message and an OK button. At the same time a timer starts
 * sending the reset command with that PIN every second, and a one-shot timer stops those repeats
 * after masterResetRenewInterval milliseconds. Pressing OK sends the command once more and closes
 * the popup. When the popup disappears, both timers are disposed and transmission stops.
 */
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SidebarMasterResetLightsEntryPopup : BaseEntryPopup
    {
        private const int masterResetRenewInterval = 179500;
        private readonly MasterPinEntry _pin;
        private Timer _resetMasterPinTimer;
        private Timer _disposableTimer;
        private int _pinValue;

        public SidebarMasterResetLightsEntryPopup() : base(true)
        {
            Title = Localization.Current.sidebar_master_reset_lights_title;
            Description = Localization.Current.sidebar_master_reset_lights_message;
            AddLabel(Localization.Current.lights_enter_master_pin);
            _pin = AddEntry(new MasterPinEntry());
            _pin.TextChanged += PinTextChangedHandler;
            _pin.Unfocused += PinOnUnfocused;
            PinTextChangedHandler(null, null);
        }

        private void PinTextChangedHandler(object sender, TextChangedEventArgs e)
        {
            UpdateView();
        }

        private void PinOnUnfocused(object sender, FocusEventArgs e)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            // Only checks that something was typed; OnConfirm still returns early when the entry
            // yields no numeric value.
            _confirm.IsEnabled = !string.IsNullOrEmpty(_pin.Text);
        }

        protected override void OnConfirm()
        {
            if (!_pin.Value.HasValue) return;

            _pinValue = _pin.Value.Value;
            Description = $"{Localization.Current.lights_enter_master_pin}: {_pinValue}{System.Environment.NewLine}{System.Environment.NewLine}{Localization.Current.sidebar_master_reset_lights_progress_message}";

            ClearEntries();
            ClearButtons();

            AddButton(Localization.Current.general_ok, DoneHandler);

            // Clears any timers left from an earlier confirm before starting new ones.
            DisposeTimeOutAction();
            StartMasterResetTimer();
        }

        private void DoneHandler(object sender, System.EventArgs e)
        {
            SendMasterReset();
            PopupResult = PopupResult.Ok;
            Close();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            DisposeTimeOutAction();
            CoreService.Current.StopTransmit();
        }

        private void SendMasterReset()
        {
            BoxCommand cmd = new BoxCommand { IsNoTargetCommand = true };
            // X8 formats the PIN as eight uppercase hex digits, so 4660 becomes "00001234".
            cmd.AddParam(610, $"{_pinValue:X8}");
            CoreService.Current.SendCommand(cmd);
        }

        private void StartMasterResetTimer()
        {
            // A period of -1 makes this timer fire once, and its callback disposes both timers.
            _disposableTimer = new Timer((state) =>
            {
                DisposeTimeOutAction();
            }, null, masterResetRenewInterval, -1);

            // A due time of 0 sends the command at once, then again every 1000 ms.
            _resetMasterPinTimer = new Timer((state) =>
            {
                SendMasterReset();
            }, null, 0, 1000);
        }

        private void DisposeTimeOutAction()
        {
            _resetMasterPinTimer?.Stop();
            _resetMasterPinTimer?.Dispose();
            _disposableTimer?.Dispose();
        }
    }
}
