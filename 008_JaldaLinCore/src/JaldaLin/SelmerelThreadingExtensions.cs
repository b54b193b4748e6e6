using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    public static class SelmerelThreadingExtensions
    {
        private const string TAG = "SelmerelThreadingExtensions";

        /// <summary>The task's result if it ends within ms; true if the time runs out first (still more to wait for).</summary>
        public static async Task<bool> WaitForTaskWithTimeout2(Task<bool> task, int ms, CancellationToken token, string tag)
        {
            var finished = await Task.WhenAny(task, Task.Delay(ms, token));
            token.ThrowIfCancellationRequested();
            if (finished != task)
            {
                Logger.Info(TAG, $"{tag}: timeout {ms} ms");
                return true;
            }
            return await task;
        }

        public static void RegisterForCancellation(this CancellationToken token, System.Action action)
        {
            token.Register(action);
        }

        /// <summary>The task's result if it ends within ms; default if the time runs out first.</summary>
        public static async Task<T> WaitForTaskWithTimeout2<T>(this Task<T> task, int ms, CancellationToken token, string tag)
        {
            var finished = await Task.WhenAny(task, Task.Delay(ms, token));
            token.ThrowIfCancellationRequested();
            if (finished != task)
            {
                Logger.Info(TAG, $"{tag}: timeout {ms} ms");
                return default;
            }
            return await task;
        }
    }
}
