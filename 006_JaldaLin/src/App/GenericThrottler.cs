/*
 * Base class that limits how often a subclass's OnSend runs. QueueSend arms a one-shot timer, and
 * its callback records the send time and runs OnSend on the main thread.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin
{
    public abstract class GenericThrottler
    {
        private readonly TimeSpan INTERVAL;
        private Timer _timer;

        private DateTime _lastNow = DateTime.MinValue;

        protected GenericThrottler(int milliseconds)
        {
            INTERVAL = new TimeSpan(0, 0, 0, 0, milliseconds);
        }

        private void HandleTimerCallback(object state)
        {
            _lastNow = DateTime.Now;
            Device.BeginInvokeOnMainThread(OnSend);
        }

        protected abstract void OnSend();

        /// <summary>
        /// Records now as the last send without sending, so a QueueSend within INTERVAL waits.
        /// </summary>
        protected void QueueNull()
        {
            _lastNow = DateTime.Now;
        }

        /// <summary>
        /// _lastNow starts at MinValue, so the first call fires at once, and later calls fire at
        /// once only when more than INTERVAL has passed. Otherwise the timer is set a full INTERVAL
        /// ahead, so repeated calls keep pushing the send back; with 300 ms, each call pushes it
        /// 300 ms past that call.
        /// </summary>
        protected void QueueSend()
        {
            if (_timer == null)
            {
                _timer = new Timer(HandleTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            }
            TimeSpan sinceLast = DateTime.Now - _lastNow;
            if (INTERVAL < sinceLast)
            {
                _timer?.Change(0, Timeout.Infinite);
                return;
            }
            _timer?.Change((int)INTERVAL.TotalMilliseconds, Timeout.Infinite);
        }

        public void Stop()
        {
            _timer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

    }
}
