using System;
using System.Diagnostics;

namespace JaldaLin
{
    public static class SelmerelMainThread
    {
        public static bool IsMainThread => Xamarin.Essentials.MainThread.IsMainThread;
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(action);

        /// <summary>
        /// Executes the action as soon as permitted; immediately if the current thread is deemed appropriate, otherwise asynchronously on the appropriate thread.
        /// </summary>
        /// <param name="action">The method to execute in a main thread.</param>
        public static void EnsureInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                // On the main thread the action runs before this method returns. A null action
                // does nothing here.
                action?.Invoke();
                return;
            }

            BeginInvokeOnMainThread(action);
        }


        /// <summary>
        /// Asserts that an action is being executed in main thread (UI).
        /// </summary>
        public static void AssertInvokeOnMainThread()
        {
            if (IsMainThread)
            {
                return;
            }

            // Off the main thread this breaks into an attached debugger instead of throwing.
            Debugger.Break();
        }
    }
}
