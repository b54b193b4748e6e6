using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// One row of the batch update queue: the task, its running stage and progress, and its result.
    /// A tap offers the task's actions.
    /// </summary>
    public class FirmwareBroadcastTaskView : ContentView
    {
        private readonly SelmerelLabel _info;
        private readonly SelmerelLabel _state;
        private FirmwareBroadcastTask _task;

        public FirmwareBroadcastTaskView()
        {
            _info = new SelmerelLabel { LineBreakMode = LineBreakMode.WordWrap };
            _state = new SelmerelLabel();
            Content = new StackLayout { Children = { _info, _state } };

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                if (_task != null)
                {
                    UpdateQueueTools.DisplayUpdateQueuePageItemActions(_task);
                }
            };
            GestureRecognizers.Add(tap);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_task != null)
            {
                _task.PropertyChanged -= TaskChangedHandler;
            }
            _task = BindingContext as FirmwareBroadcastTask;
            if (_task != null)
            {
                _task.PropertyChanged += TaskChangedHandler;
            }
            Refresh();
        }

        private void TaskChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(Refresh);
        }

        private void Refresh()
        {
            _info.Text = _task?.Info;
            var broadcast = _task?.Broadcast;
            if (broadcast != null)
            {
                _state.Text = $"{broadcast.State}: upload {broadcast.UploadProgress}%, broadcast {broadcast.BroadcastProgress}%";
            }
            else if (_task?.Result != null)
            {
                _state.Text = string.IsNullOrEmpty(_task.Result.ErrorMessage) ? "Finished" : _task.Result.ErrorMessage;
            }
            else
            {
                _state.Text = "Waiting";
            }
        }
    }
}
