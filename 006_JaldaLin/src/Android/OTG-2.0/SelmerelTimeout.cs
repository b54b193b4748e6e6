/*
 * Arms a one-shot 2000 ms timer on Start. When it fires, it counts a retry and tells Elapsed
 * whether retries remain. The count keeps growing across Starts until Stop clears it.
 */
using System;
using System.Threading;

namespace JaldaLin
{
    public class SelmerelTimeout
    {
        private readonly SelmerelTimer _timeoutTimer;
        private int _retryCount;

        public Action<bool> Elapsed;

        public SelmerelTimeout()
        {
            _timeoutTimer = new SelmerelTimer(OnTimeoutTimerHandler, Timeout.Infinite, Timeout.Infinite);
        }

        private void OnTimeoutTimerHandler(object state)
        {
            var shouldRetry = TryAgain();
            Elapsed?.Invoke(shouldRetry);
        }

        public void Start()
        {
            _timeoutTimer.Change(2000, Timeout.Infinite);
        }

        public bool TryAgain()
        {
            _retryCount += 1;
            // Firings one to three give true, and the fourth gives false.
            return _retryCount < 4;
        }

        public void Stop()
        {
            _retryCount = 0;
            _timeoutTimer.Stop();
        }
    }
}
