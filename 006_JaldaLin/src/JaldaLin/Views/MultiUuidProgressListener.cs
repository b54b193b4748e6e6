/*
 * Connects a batch send to the UI. The progress, retry, failure and completion callbacks each
 * marshal their work to the main thread with Device.BeginInvokeOnMainThread. A progress popup with
 * a cancel button is shown on the first progress report, and cancel calls Stop on Transmitter if
 * one is assigned. Failed and Finished are relayed to their subscribers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class MultiUuidProgressListener
    {
        private readonly SelmerelProgressPopup _progressPopup;
        public MultiUuidTransmitHelper? Transmitter;

        public System.Action<int, int, int, List<long>>? Failed;
        public System.Action? Finished;

        public MultiUuidProgressListener()
        {
            _progressPopup = new SelmerelProgressPopup
            {
                Message = Localization.Current.lights_sending_to_lights_header
            };

            _progressPopup.AddButton(Localization.Current.general_cancel, CancelHandler);
        }

        private void CancelHandler(object sender, System.EventArgs e)
        {
            Transmitter?.Stop();
        }

        /// <summary>
        /// Returns a task that completes on the main thread after the user answers. DisplayAlert
        /// returns true for its accept button, which is OK here, so OK yields false (no retry) and
        /// Retry yields true. The popup is closed before the alert and is shown again only by a
        /// later OnProgress.
        /// </summary>
        public Task<bool> OnRetry(int completed, int failed, int total, List<long> failedLights)
        {
            var tcs = new TaskCompletionSource<bool>();
            var task = tcs.Task;

            Device.BeginInvokeOnMainThread(async () =>
            {
                _progressPopup.Close();
                var result = await App.CurrentPage.DisplayAlert(Localization.Current.lights_sending_to_lights_header, $"{failedLights.Count} {Localization.Current.lights_updating_lights_failed}", Localization.Current.general_ok, Localization.Current.general_retry);
                tcs.TrySetResult(!result);
            });

            return task;
        }

        public void OnFailed(int completed, int failed, int total, List<long> failedLights)
        {
            Device.BeginInvokeOnMainThread(() => Failed?.Invoke(completed, failed, total, failedLights));
        }

        public void OnFinished()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _progressPopup.Close();
                Finished?.Invoke();
            });
        }

        public void OnProgress(int completed, int failed, int total, bool finished, List<long> failedUuids)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!_progressPopup.IsShown)
                {
                    _progressPopup.Show(App.CurrentPage);
                }
            });
        }
    }
}
