using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin.Tests
{
    // The phone's main thread for the tests that run the app's screens and core: one thread that runs what is posted to it
    // one at a time, as the phone's does. The test's steps run there, and the continuations of the app's awaits (a hint
    // shown 300 ms after a tab appeared, an editor tab's OnAppearing) queue behind them instead of running beside them;
    // what the test before left to do runs there too, between this test's steps.
    internal sealed class MainThread : SynchronizationContext
    {
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static readonly new MainThread Current = new MainThread();

        static MainThread() => new Thread(() =>
        {
            SetSynchronizationContext(Current);
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e); // as the phone's screen prints what the app throws on its main thread
                }
            }
        }) { IsBackground = true, Name = "main" }.Start();

        public override void Post(SendOrPostCallback d, object state) => Queue.Add(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        // Runs start on the main thread; called outside an async method, the caller's awaits after it come back there too.
        internal static Task<T> Run<T>(Func<Task<T>> start)
        {
            SetSynchronizationContext(Current);
            var started = new TaskCompletionSource<Task<T>>();
            Current.Post(_ =>
            {
                try
                {
                    started.SetResult(start());
                }
                catch (Exception e)
                {
                    started.SetException(e);
                }
            }, null);
            return started.Task.Unwrap();
        }
    }
}
