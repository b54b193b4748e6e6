/*
 * Counts taps through an inner TapGestureRecognizer attached to the parent view. Each tap restarts
 * a one-shot 500 ms timer whose expiry resets the count. The callback therefore fires once the
 * required number of taps arrives with each tap within 500 ms of the previous one, and the count
 * restarts from zero after it fires.
 */
using System;
using System.ComponentModel;
using System.Timers;
using Xamarin.Forms;

namespace JaldaLin
{
    public class MultiTapGestureRecognizer : Element, IGestureRecognizer, INotifyPropertyChanged
    {
        private const int RESET_INTERVAL = 500;
        readonly Action _callback;
        readonly int _tapCountRequired;
        int _tapCount;
        readonly TapGestureRecognizer _tap;
        readonly Timer _resetTimer;

        public MultiTapGestureRecognizer(Action callback, int tapCountRequired = 7)
        {
            _callback = callback;
            _tapCountRequired = tapCountRequired;
            _tap = new TapGestureRecognizer();
            _tap.Tapped += TapTappedHandler;

            // With AutoReset false the timer fires once per restart. System.Timers raises Elapsed
            // on a thread-pool thread, not on the UI thread.
            _resetTimer = new Timer(RESET_INTERVAL) { AutoReset = false };
            _resetTimer.Elapsed += delegate (object sender, ElapsedEventArgs e)
            {
                _tapCount = 0;
            };
        }


        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The inner recognizer does the real tap detection, so it is attached to the parent
            // view once this recognizer is given a parent.
            if (Parent is View view)
                view.GestureRecognizers.Add(_tap);
        }

        void TapTappedHandler(object sender, EventArgs e)
        {
            // Stopping and starting again restarts the full 500 ms window from this tap.
            _resetTimer.Stop();
            _resetTimer.Start();

            // With five taps required, the fifth tap in the window calls the callback and sets the
            // count back to 0; a pause longer than 500 ms before that starts the count over.
            if (++_tapCount == _tapCountRequired)
            {
                _callback();
                _tapCount = 0;
            }
        }
    }
}
