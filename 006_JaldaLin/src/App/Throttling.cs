using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>Runs an action once calls stop for delay ms: each call cancels the previous pending run.</summary>
    public static class Throttling
    {
        public static void Run(int delay, ref CancellationTokenSource cts, Action action)
        {
            cts?.Cancel();
            var current = new CancellationTokenSource();
            cts = current;
            Task.Delay(delay, current.Token).ContinueWith(t =>
            {
                if (!current.IsCancellationRequested)
                {
                    Device.BeginInvokeOnMainThread(action);
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }
    }
}
