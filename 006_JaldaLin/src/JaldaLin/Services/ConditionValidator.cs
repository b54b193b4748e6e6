using System;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>Checks a condition every period ms until it holds, the timeout (ms) passes or Cancel is called.</summary>
    public class ConditionValidator
    {
        private CancellationTokenSource _cts = new CancellationTokenSource();

        public async Task<bool> Run(Func<bool> condition, int timeout, int period)
        {
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            var end = Environment.TickCount64 + timeout;
            while (!token.IsCancellationRequested)
            {
                if (condition())
                {
                    return true;
                }
                if (Environment.TickCount64 >= end)
                {
                    return false;
                }
                try
                {
                    await Task.Delay(period, token);
                }
                catch (TaskCanceledException)
                {
                }
            }
            return false;
        }

        public void Cancel()
        {
            _cts.Cancel();
        }

        public bool IsCancellationRequested()
        {
            return _cts.IsCancellationRequested;
        }
    }
}
