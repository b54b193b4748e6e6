/*
 * Takes a master PIN, then turns the same popup into a progress view that keeps sending a
 * master-reset command carrying that PIN. Confirming replaces the entry and both buttons with a
 * single OK button and starts two timers: one sends the command at a 1000 period, and the other
 * disposes both timers after the renew interval. Pressing OK sends one last command and closes.
 * Disappearing disposes the timers and calls StopTransmit on the service.
 */
using JaldaLin.Strings;
using Xamarin.Forms;
using static JaldaLin.AppControllerService;

namespace JaldaLin
{
    public class SidebarMasterResetLightsEntryPopup : BaseEntryPopup
    {
        /// <summary>
        /// 178500 + 1000 = 179500, used as the due time of the timer that ends the resend loop.
        /// </summary>
        const int masterResetRenewInterval = 178500 + 1000;

        SelmerelTimer _resetMasterPinTimer;
        SelmerelTimer _disposableTimer;

        private readonly SelmerelIntegerEntry _pin;
        private int _pinValue;

        public SidebarMasterResetLightsEntryPopup()
        {
            Title = Localization.Current.sidebar_master_reset_lights_title;
            Description = Localization.Current.sidebar_master_reset_lights_message;
            AddLabel(Localization.Current.lights_enter_master_pin);

            _pin = AddEntry(new SelmerelIntegerEntry(0, 99999999, 0, null));
            _pin.TextChanged += PinTextChangedHandler;

            // Runs once with no event so that the OK button starts disabled while the entry is
            // empty.
            PinTextChangedHandler(null, null);
        }

        private void PinTextChangedHandler(object sender, TextChangedEventArgs e)
        {
            // Only emptiness is checked here.
            _confirm.IsEnabled = !string.IsNullOrEmpty(_pin.Text);
        }

        protected override void OnConfirm()
        {
            // The PIN is captured now because ClearEntries below removes the entry, and every
            // later send reads this field.
            _pinValue = _pin.Value;
            Description = $"{Localization.Current.lights_enter_master_pin}: {_pinValue}" + System.Environment.NewLine + System.Environment.NewLine +
                            Localization.Current.sidebar_master_reset_lights_progress_message;
            ClearEntries();
            ClearButtons();
            AddButton(Localization.Current.general_ok, DoneHandler);

            // Any timers still alive are disposed before the fields are replaced with new ones.
            DisposeTimeOutAction();

            StartMasterResetTimer();
        }

        private void DoneHandler(object sender, System.EventArgs e)
        {
            SendMasterReset();
            PopupResult = PopupResult.OK;
            Close();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            DisposeTimeOutAction();
            App.Current.Service.StopTransmit();
        }

        private void SendMasterReset()
        {
            var cmd = new BoxCommand
            {
                IsNoTargetCommand = true
            };

            // The PIN is sent as eight uppercase hex digits with zero padding, so PIN 1234 becomes
            // "000004D2".
            cmd.AddParam(610, $"{_pinValue:X8}");
            App.Current.Service.SendCommand(cmd);
        }

        private void StartMasterResetTimer()
        {
            // Created with a period of -1; when it fires after masterResetRenewInterval it
            // disposes both timers, which ends the resend loop.
            _disposableTimer = new SelmerelTimer(state =>
            {
                DisposeTimeOutAction();
            }, masterResetRenewInterval, -1);

            // Due time 0 and period 1000: the first command goes out at once and then repeats
            // until the timer is disposed.
            _resetMasterPinTimer = new SelmerelTimer(state =>
            {
                SendMasterReset();
            }, 0, 1000);
        }

        private void DisposeTimeOutAction()
        {
            // Null-conditional calls let this run before StartMasterResetTimer has created any
            // timer, which happens when the popup disappears without being confirmed.
            _resetMasterPinTimer?.Stop();
            _resetMasterPinTimer?.Dispose();
            _disposableTimer?.Dispose();
        }
    }
}
