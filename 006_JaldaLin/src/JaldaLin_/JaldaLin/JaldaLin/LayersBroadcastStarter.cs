/*
 * Starts and stops the layers broadcast held by App.Current.Service.LayersBroadcaster and reports
 * its progress to the UI. ILayersBroadcastListener defines start, progress and finish callbacks.
 * Both implementations marshal each callback onto the main thread: one drives a modal popup, and
 * the other forwards to CorePage when that page exists. LayersBroadcastStarter schedules a start
 * after a delay, and each new schedule cancels the pending one. It calls RunBroadcast only when
 * the broadcaster is Idle, and its Ex queries extend the starting and busy states by a short grace
 * period after the broadcaster's timestamps.
 */
namespace JaldaLin
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public interface ILayersBroadcastListener
    {
        void OnStart();

        void OnProgress(int percent, string info);

        void OnFinish(LayersBroadcastResult result);
    }

    /// <summary>
    /// One popup per listener, built once and reused: OnStart shows it, OnProgress rewrites its
    /// message, and OnFinish closes it and shows the result in an alert.
    /// </summary>
    public class PopupLayersBroadcastListener : ILayersBroadcastListener
    {
        private readonly MessagePopup _popup;

        private LayersBroadcaster Broadcaster { get { return App.Current.Service.LayersBroadcaster; } }

        public PopupLayersBroadcastListener()
        {
            _popup = new MessagePopup
            {
                Title = "Layers broadcasting",
                IsModal = true,
            };

            _popup.ClearButtons();
            _popup.AddButton("Cancel", null).Clicked += (a, b) =>
            {
                StopBroadcasting();
            };
        }

        private void StopBroadcasting()
        {
        }

        public void OnStart()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _popup.Show(App.CurrentPage);
            });
        }

        public void OnProgress(int percent, string info)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Console.WriteLine(string.Format("broadcast on progress {0}", percent));
                // Example: percent 40 with info "sending" shows "percent: 40 / info: sending".
                _popup.Message = string.Format("percent: {0} / info: {1}", percent, info);
            });
        }

        public void OnFinish(LayersBroadcastResult result)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _popup.Close();
                App.CurrentPage.DisplayAlert(string.Format("finished. result={0}", result));
            });
        }
    }

    public class LayersBroadcastListener : ILayersBroadcastListener
    {
        public void OnStart()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                App.Current.CorePage?.OnLayersBroadcastStart();
            });
        }

        public void OnProgress(int percent, string info)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                App.Current.CorePage?.OnLayersBroadcastProgress(percent, info);
            });
        }

        /// <summary>
        /// The catch covers only the scheduling call; an exception thrown later inside the lambda,
        /// when it runs on the main thread, is not caught here.
        /// </summary>
        public void OnFinish(LayersBroadcastResult result)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.Current.CorePage?.OnLayersBroadcastFinish(result);
                });
            }
            catch (Exception e)
            {
                e.ShitHappens();
            }
        }
    }

    public static class LayersBroadcastStarter
    {
        private static LayersBroadcaster Broadcaster { get { return App.Current.Service.LayersBroadcaster; } }

        /// <summary>
        /// Token source of the pending delayed start; every StartAfterDelay call cancels it and
        /// replaces it.
        /// </summary>
        private static CancellationTokenSource _cts;

        public static void SetWarning(bool enabled)
        {
            App.Current.CorePage.SetLayersBroadcastingWarning(enabled);
        }

        private static bool IsStarting()
        {
            return Broadcaster.State == LayersBroadcastStates.Starting || Broadcaster.State == LayersBroadcastStates.WaitingForId;
        }

        /// <summary>
        /// True while the broadcaster is Starting or WaitingForId. It is also true while fewer than
        /// 10 × Durations.MillisecondsPerSec Environment.TickCount milliseconds have passed since
        /// SendingChunksTimeStamp.
        /// </summary>
        public static bool IsStartingEx()
        {
            int delta = Environment.TickCount - Broadcaster.SendingChunksTimeStamp;
            return IsStarting() || delta < Durations.MillisecondsPerSec * 10;
        }

        /// <summary>
        /// Same pattern with IdleTimeStamp and 2 × Durations.MillisecondsPerSec, so the broadcaster
        /// still counts as busy for a short time after it went idle.
        /// </summary>
        public static bool IsNotIdleEx()
        {
            int delta = Environment.TickCount - Broadcaster.IdleTimeStamp;
            return Broadcaster.State != LayersBroadcastStates.Idle || delta < Durations.MillisecondsPerSec * 2;
        }

        public static void StartNow()
        {
            StartAfterDelay(0);
        }

        public static void StartAutomaticAfterOneMinute()
        {
            StartAfterDelay(Durations.MillisecondsPerSec * 60);
        }

        /// <summary>
        /// Everything runs on the main thread, so the cancel-and-replace of _cts from two callers
        /// cannot interleave. The synchronization context captured there also makes OnStart run on
        /// that thread. Example: calling StartNow after StartAutomaticAfterOneMinute cancels the
        /// one-minute timer and starts at once, because OnlyOnRanToCompletion keeps a cancelled
        /// delay from running OnStart.
        /// </summary>
        private static void StartAfterDelay(double delay)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _cts?.Cancel();
                Interlocked.Exchange(ref _cts, new CancellationTokenSource());
                // _cts is read after the exchange, so the delay uses the new source's token.
                Task.Delay(TimeSpan.FromMilliseconds(delay), _cts.Token).ContinueWith(OnStart, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        private static void OnStart(Task task)
        {
            Start();
        }

        /// <summary>
        /// A start that fires while a broadcast is not Idle does nothing.
        /// </summary>
        private static void Start()
        {
            if (Broadcaster.State != LayersBroadcastStates.Idle)
            {
                return;
            }

            Broadcaster.RunBroadcast();
        }

        /// <summary>
        /// Cancels only a broadcast that is running; a delayed start still pending in _cts is left
        /// alone.
        /// </summary>
        public static void Stop()
        {
            if (Broadcaster.State != LayersBroadcastStates.Idle)
            {
                Broadcaster.CancelBroadcast();
            }
        }
    }
}
