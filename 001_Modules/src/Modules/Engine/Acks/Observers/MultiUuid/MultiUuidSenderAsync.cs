/*
 * Drives a whole send-to-devices operation from the UI. It shows a cancellable progress popup,
 * runs a MultiUuidObserver2 over the commands, and awaits the failure count that arrives through
 * OnFinished. If any commands failed, an alert offers a retry with only the unsuccessful commands,
 * and each attempt uses a fresh instance. The static _instance lets IsBusy report that a session
 * is running, including while the alert is shown.
 */
using System.Text;
using System.Threading.Tasks;

namespace JaldaLin
{
	public class MultiUuidSenderAsync
	{
		private static MultiUuidSenderAsync _instance;
		private TaskCompletionSource<int> _tcs;
		private MultiUuidProgressPopup _progress;
		private IMultiUuidObserver _observer;

		public static bool IsBusy => _instance != null;

		public static async Task<int> SendCommands(System.Collections.Generic.IEnumerable<BoxCommand> commands)
		{
			if (_instance != null)
			{
				System.Diagnostics.Debugger.Break();
			}

			// An empty sequence returns 0 without showing any UI.
			if (!System.Linq.Enumerable.Any(commands))
			{
				System.Diagnostics.Debugger.Break();
				return 0;
			}

			int failed = 0;
			while (true)
			{
				_instance = new MultiUuidSenderAsync();
				_instance.Start();
				failed = await _instance.Run(commands);
				_instance.Stop();
				// 0 means all succeeded and -1 means cancelled or an error; both end the loop
				// without asking about a retry.
				if (failed <= 0)
				{
					break;
				}

				string message = $"{failed} {Localization.Current.lights_updating_lights_failed}";
				var accepted = await SelmerelNavigation
					.Current
					.CreateAlert()
					.SetTitle(Localization.Current.lights_sending_to_lights)
					.SetMessage(message)
					.AddAccept()
					.AddCancel(Localization.Current.general_retry)
					.DisplayConfirmation();
				if (accepted)
				{
					break;
				}

				// Taken from the previous instance's observer, whose queue no longer changes once
				// its session has finished.
				commands = _instance.GetRetryCommands();
			}

			_instance = null;
			return failed;
		}

		private void Start()
		{
			_progress = new MultiUuidProgressPopup(this);
			SelmerelNavigation.Current.ShowPopup(_progress);
			// Created before the observer starts, so OnFinished always has a source to complete.
			_tcs = new TaskCompletionSource<int>();
			_observer = new MultiUuidObserver2(this);
		}

		private Task<int> Run(System.Collections.Generic.IEnumerable<BoxCommand> commands)
		{
			_observer.Start(commands);
			return _tcs.Task;
		}

		private void Stop()
		{
			_progress.Close();
		}

		private System.Collections.Generic.IEnumerable<BoxCommand> GetRetryCommands()
		{
			return _observer.GetRetryCommands();
		}

		private void OnProgressCancel()
		{
			// Cancelling makes the observer report -1 through OnFinished. The popup is closed here
			// and again later by Stop.
			_observer.Stop();
			_progress.Close();
		}

		public void OnFinished(int failed)
		{
			// TrySetResult keeps the first result if this is called more than once.
			_tcs.TrySetResult(failed);
		}

		public void OnProgress(int completed, int failed, int total)
		{
			_progress.OnProgress(completed, failed, total);
		}

		private class MultiUuidProgressPopup : SelmerelProgressPopup
		{
			private readonly MultiUuidSenderAsync _sender;

			public MultiUuidProgressPopup(MultiUuidSenderAsync sender) : base(null, true, Localization.Current.general_cancel)
			{
				_sender = sender;
			}

			protected override void OnCancel()
			{
				_sender.OnProgressCancel();
			}

			public void OnProgress(int completed, int failed, int total)
			{
				var sb = new StringBuilder();
				sb.AppendLine(Localization.Current.lights_sending_to_lights);
				sb.Append($"{completed + failed} {Localization.Current.general_of} {total}");
				var message = sb.ToString();

				// Message is set through BeginInvokeOnMainThread so the update runs on the UI
				// thread.
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Message = message);
			}
		}
	}
}
