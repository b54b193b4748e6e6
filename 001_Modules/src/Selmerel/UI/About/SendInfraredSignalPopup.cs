/*
 * A modal popup with three buttons that each choose a value, sent as parameter 7009 of a no-target
 * box command through the core service. A nonzero value is sent at once and then repeated every 30
 * seconds by a timer. Zero is sent once and the timer is stopped. The _value field passes the
 * current value from Send to the timer callback. Pressing OK sends zero first if a nonzero value
 * is still active, so closing the popup does not leave the repeats running.
 */
using System;
using System.Threading;

namespace JaldaLin
{
    public class SendInfraredSignalPopup : SelmerelPopup
    {
        private const string TAG = nameof(SendInfraredSignalPopup);

        /// <summary>
        /// 30 seconds, used as both the first delay and the repeat period when a nonzero value is
        /// chosen.
        /// </summary>
        private const int SEND_INTERVAL = 30 * 1000;
        
        private readonly Timer _timer;

        /// <summary>
        /// Last value chosen; the timer callback re-sends it, and OkHandler uses zero to mean
        /// nothing is being repeated.
        /// </summary>
        private int _value;
        
        public SendInfraredSignalPopup()
        {
            Title = "SEND RESET INFRARED SIGNAL";
            IsModal = true;
            
            var resetBtn = new TextButton  { Text = "SEND RESET INFRARED SIGNAL" };
            var rollbackBtn = new TextButton { Text = "SEND ROLLBACK INFRARED SIGNAL" };
            var stopBtn = new TextButton { Text = "STOP INFRARED SIGNAL" };

            var buttons = new Xamarin.Forms.StackLayout()
            {
                Orientation = Xamarin.Forms.StackOrientation.Vertical,
                Children =
                {
                    resetBtn,
                    rollbackBtn,
                    stopBtn
                }
            };

            Content = buttons;
            
            AddButton(Localization.Current.general_ok, OkHandler);
            
            resetBtn.Clicked += (a, b) =>
            {
                Send(859771699);
            };

            rollbackBtn.Clicked += (a, b) =>
            {
                Send(304230707);
            };

            stopBtn.Clicked += (a, b) =>
            {
                Send(0);
            };
            
            // Due time and period of -1 mean infinite, so the timer stays idle until Send arms it.
            _timer = new Timer(TimerHandler, null, -1, -1);
        }
        
        /// <summary>
        /// Runs on a thread pool thread each period and re-sends whatever _value holds at that
        /// moment.
        /// </summary>
        private void TimerHandler(object state)
        {
            Logger.Info(TAG,"","TimerHandler");
            SendValue();
        }

        private void Send(int value)
        {
            Logger.Info(TAG, $"value:{value}", nameof(Send));
            
            // Stored before the timer is armed, so any tick after this sends the new value.
            _value = value;

            if (value == 0)
            {
                _timer.Stop();
            }
            else
            {
                _timer.Change(SEND_INTERVAL, SEND_INTERVAL);
            }
            
            // The immediate send covers the first signal; the timer only supplies the repeats,
            // starting 30 seconds later.
            SendValue();
        }

        private void SendValue()
        {
            Logger.Info(TAG, $"_value:{_value}", nameof(SendValue));

            var command = new BoxCommand { IsNoTargetCommand = true };
            command.AddParam(7009, _value);
            CoreService.Current.SendCommand(command);
        }

        private void OkHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG,"", nameof(OkHandler));

            if (_value != 0)
            {
                Send(0);
            }
            
            Close();
        }
    }
}
