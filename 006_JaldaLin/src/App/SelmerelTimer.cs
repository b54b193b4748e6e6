/*
 * Wraps System.Threading.Timer so it can be stopped and started again even after Dispose.
 */
using System;
using System.Threading;
using Xamarin.Forms.Internals;

namespace JaldaLin
{
    public class SelmerelTimer : IDisposable
    {
        private Timer _timer;
        private bool _isDisposed;
        private readonly TimerCallback _callback;

        public string Id { get; }

        /// <summary>
        /// Starts at once on the given schedule, with a null Id and a null callback state.
        /// </summary>
        public SelmerelTimer(TimerCallback callback, int dueTime, int period)
        {
            _callback = callback;
            _timer = new Timer(_callback, null, dueTime, period);
        }

        /// <summary>
        /// Created stopped, with the id passed as the callback state, and Change starts it.
        /// </summary>
        public SelmerelTimer(TimerCallback callback, string id = null)
        {
            _callback = callback;
            Id = id;
            _timer = new Timer(callback, id, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// On a disposed instance this builds a new timer with the same callback and Id, which
        /// undoes Dispose.
        /// </summary>
        public void Change(int dueTime, int period = Timeout.Infinite)
        {
            if (!_isDisposed)
            {
                _timer?.Change(dueTime, period);
                return;
            }

            _timer = new Timer(_callback, Id, dueTime, period);
            _isDisposed = false;
        }

        /// <summary>
        /// Does nothing after Dispose.
        /// </summary>
        public void Stop()
        {
            if (!_isDisposed)
            {
                _timer?.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }
        public void Dispose()
        {
            _isDisposed = true;
            _timer?.Dispose();
        }
    }
}
