/*
 * Reassembles replies from text chunks: each chunk is appended under a lock, and every complete
 * reply ending in </reply> plus a newline is cut off and raised through Received in arrival order,
 * the tail waiting for the next chunk. An empty or null chunk instead schedules Received(null)
 * after 100 ms, which the next chunk of either kind cancels.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CommandReceiveBuffer
    {
        private const string REPLY_END = "</reply>\n";
        private static readonly int REPLY_END_LEN = REPLY_END.Length;
        private readonly object _locker = new object();
        private string _buffer;
        private CancellationTokenSource _cts;

        public event Action<string> Received;

        #region Lifecycle

        public CommandReceiveBuffer()
        {
            Reset();
        }

        #endregion

        /// <summary>
        /// Drops any partial reply; a pending null notification is not cancelled here.
        /// </summary>
        public void Reset()
        {
            _buffer = string.Empty;
        }

        #region Receiving Data

        private void OnReceive(string commandString)
        {
            Received?.Invoke(commandString);
        }

        public void OnDataReceived(string response)
        {
            lock (_locker)
            {
                if (string.IsNullOrEmpty(response))
                {
                    // Swaps in a fresh token source and cancels the previous one, so only the
                    // latest empty chunk can fire; the continuation runs on the caller's
                    // synchronization context, which must exist.
                    Interlocked.Exchange(ref _cts, new CancellationTokenSource())?.Cancel();
                    Task.Delay(TimeSpan.FromMilliseconds(100), _cts.Token).ContinueWith(task =>
                    {
                        OnReceive(null);
                    }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                    return;
                }

                _cts?.Cancel();
                _buffer = _buffer + response;
                do
                {
                    var index = _buffer.IndexOf(REPLY_END, StringComparison.InvariantCulture);
                    if (index < 0)
                    {
                        break;
                    }

                    // For a buffer holding a, then </reply> and a newline, then b: index is 1, and
                    // 1 + 9 cuts the first ten characters as the reply and keeps b.
                    var command = _buffer.Substring(0, index + REPLY_END_LEN);
                    var rest = _buffer.Substring(index + REPLY_END_LEN);
                    OnReceive(command);
                    _buffer = rest;
                } while (true);
            }
        }

        #endregion
    }
}
