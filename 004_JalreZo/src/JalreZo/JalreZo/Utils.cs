using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JalreZo
{
    public static class Utils
    {
        /// <summary>
        /// Sorts in place with Move calls instead of replacing items, so observers see moves. Each
        /// item in sorted order is moved to its target index in turn.
        /// </summary>
        public static void Sort<T>(this System.Collections.ObjectModel.ObservableCollection<T> collection, System.Func<T, object> orderBy)
        {
            var transform = new List<T>(collection);
            transform = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(transform, orderBy));

            for (var i = 0; i < transform.Count; i++)
            {
                collection.Move(collection.IndexOf(transform[i]), i);
            }
        }

        /// <summary>
        /// Walks up Parent links and returns the nearest ancestor of type T. It returns null at the
        /// root or when a parent isn't a View.
        /// </summary>
        public static T GetSuperParent<T>(View view) where T : class
        {
            if (view?.Parent == null)
            {
                return null;
            }

            if (view.Parent is T parent)
            {
                return parent;
            }

            return GetSuperParent<T>(view.Parent as View);
        }



        /// <summary>
        /// Example: 5 clamped to 0..3 gives 3, and -1 gives 0.
        /// </summary>
        public static float Clamp(this float number, float min, float max)
        {
            return Math.Min(Math.Max(number, min), max);
        }

        /// <summary>
        /// Yields lazy chunks. The float division rounds the count up, so 7 items in size 3 give i
        /// = 0, 1, 2 and chunks of 3, 3 and 1.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Split<T>(this T[] array, int size)
        {
            for (var i = 0; i < (float)array.Length / size; i++)
            {
                yield return System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(array, i * size), size);
            }
        }

        public static void RemoveFromParent(this View view)
        {
            if (view.Parent is Xamarin.Forms.Layout<View> parent)
            {
                parent.Children.Remove(view);
            }
        }

        /// <summary>
        /// Each call cancels the previous pending delay and starts a new one. The callback
        /// therefore runs only after delay ms pass with no further call, and it runs on the
        /// caller's synchronization context.
        /// </summary>
        public static void Throttle(double delay, ref System.Threading.CancellationTokenSource cts, Action callback)
        {
            var cancellationTokenSource = System.Threading.Interlocked.Exchange(ref cts, new System.Threading.CancellationTokenSource());
            cancellationTokenSource.Cancel();

            _ = System.Threading.Tasks.Task
                .Delay(TimeSpan.FromMilliseconds(delay), cts.Token)
                .ContinueWith(c => { callback?.Invoke(); },
                    System.Threading.CancellationToken.None,
                    System.Threading.Tasks.TaskContinuationOptions.OnlyOnRanToCompletion,
                    System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());

        }

        public static bool IsWiFiAvalable()
        {
            return System.Linq.Enumerable.Contains(Connectivity.ConnectionProfiles, ConnectionProfile.WiFi);
        }


    }
}
