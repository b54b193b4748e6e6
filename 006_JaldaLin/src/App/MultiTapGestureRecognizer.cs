/*
 * Fires a callback after a run of taps on the parent view, with each tap arriving within
 * RESET_INTERVAL milliseconds of the one before. It adds an inner TapGestureRecognizer to the
 * parent and resets the count with a one-shot System.Timers timer.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Timer = System.Timers.Timer;

namespace JaldaLin
{
    public class MultiTapGestureRecognizer : Element, IGestureRecognizer, INotifyPropertyChanged
    {
        private readonly Action _callback;
        private readonly int _tapCountRequired;

        private int _tapCount;

        private readonly TapGestureRecognizer _tap;
        private readonly Timer _resetTimer;

        public MultiTapGestureRecognizer(Action callback, int tapCountRequired = 7)
        {
            _callback = callback;
            _tapCountRequired = tapCountRequired;

            _tap = new TapGestureRecognizer();
            _tap.Tapped += TapTappedHandler;

            var timer = new Timer(RESET_INTERVAL) { AutoReset = false };
            timer.Elapsed += (sender, e) =>
            {
                _tapCount = 0;
            };
            _resetTimer = timer;
        }

        private const int RESET_INTERVAL = 500;

        /// <summary>
        /// The inner recognizer is added only when the parent is a View, and it is not removed if
        /// the parent changes.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is View view)
            {
                view.GestureRecognizers.Add(_tap);
            }
        }

        /// <summary>
        /// Each tap stops the timer and starts it again unless the count is reached. With the
        /// default of 7, a pause of more than 500 ms before the seventh tap resets the count to
        /// zero.
        /// </summary>
        private void TapTappedHandler(object sender, EventArgs e)
        {
            _resetTimer.Stop();
            if (++_tapCount == _tapCountRequired)
            {
                _callback();
                _tapCount = 0;
                return;
            }
            _resetTimer.Start();
        }
    }
}
