/*
 * Wraps a batch send in a Task. SendCommands creates a new instance per call and hands the
 * commands and a new MultiUuidProgressListener to SendBatchWithAck. The task completes from the
 * listener's Finished or Failed event. Finished gives Success true with 0 failed lights; Failed
 * gives Success false with the number of failed uuids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JaldaLin
{
    public class MultiUuidSenderAsync
    {
        public class Result
        {
            public bool Success;
            public int FailedLightCount;
        }

        private TaskCompletionSource<Result> _tcs;
        private MultiUuidProgressListener _listener;

        public static Task<Result> SendCommands(IEnumerable<BoxCommand> commands)
        {
            var sender = new MultiUuidSenderAsync();
            return sender.Send(commands);
        }

        private Task<Result> Send(IEnumerable<BoxCommand> commands)
        {
            _tcs = new TaskCompletionSource<Result>();
            _listener = new MultiUuidProgressListener();
            _listener.Finished += SendCommandFinishedHandler;
            _listener.Failed += SendCommandFailedHandler;

            App.Current.Service.SendBatchWithAck(commands, _listener);

            return _tcs.Task;
        }

        private void SendCommandFinishedHandler()
        {
            OnResult(true, 0);
        }

        private void SendCommandFailedHandler(int completed, int failed, int total, List<long> failedLights)
        {
            OnResult(false, failedLights.Count);
        }

        /// <summary>
        /// TrySetResult keeps the first outcome, so a later Finished or Failed after the task is
        /// set is ignored.
        /// </summary>
        private void OnResult(bool success, int failedLightCount)
        {
            _tcs.TrySetResult(new Result
            {
                Success = success,
                FailedLightCount = failedLightCount
            });
        }
    }
}
