using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Runs an action once calls have paused for the delay: each call cancels the one before it.
    /// </summary>
    public static class Throttling
    {
        public static void Run(double delayMilliseconds, ref CancellationTokenSource cts, Action action)
        {
            cts?.Cancel();
            var current = new CancellationTokenSource();
            cts = current;
            Task.Delay(TimeSpan.FromMilliseconds(delayMilliseconds), current.Token).ContinueWith(t =>
            {
                if (!t.IsCanceled && !current.IsCancellationRequested)
                    Device.BeginInvokeOnMainThread(action);
            });
        }
    }
}
