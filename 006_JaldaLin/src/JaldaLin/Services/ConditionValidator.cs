using System;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    // Checks a condition every period until it holds or the timeout passes; Cancel stops a running check.
    public class ConditionValidator
    {
        private CancellationTokenSource _cts = new CancellationTokenSource();

        public async Task<bool> Run(Func<bool> condition, int timeoutMs, int periodMs)
        {
            var token = _cts.Token;
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            try
            {
                while (!token.IsCancellationRequested)
                {
                    if (condition())
                    {
                        return true;
                    }
                    if (DateTime.UtcNow >= end)
                    {
                        return false;
                    }
                    await Task.Delay(periodMs, token);
                }
            }
            catch (OperationCanceledException)
            {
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
