// Stands in for Xamarin.Essentials.MainThread. The main thread is the process's first thread (the one that
// runs Main, managed id 1); an action handed to it goes through Forms' Device dispatch (queued to the screen's
// main thread when one runs, else at once on the calling thread, which counts as the main thread while it runs).
using System;
using System.Threading;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        [ThreadStatic]
        private static int _dispatchDepth;

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == 1 || _dispatchDepth > 0;

        public static void BeginInvokeOnMainThread(Action action)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                _dispatchDepth++;
                try
                {
                    action();
                }
                finally
                {
                    _dispatchDepth--;
                }
            });
        }
    }
}
