/*
 * Pairs the task completion source that a CoreServiceResponse will complete with the caller's
 * cancellation source, and exposes both to whoever resolves or cancels the request.
 */
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
	public class AsyncRequest
	{
		private readonly TaskCompletionSource<CoreServiceResponse> _tcs;
		private readonly CancellationTokenSource _cts;

		public TaskCompletionSource<CoreServiceResponse> TCS => _tcs;
		public CancellationTokenSource CTS => _cts;

		public AsyncRequest(CancellationTokenSource cts)
		{
			_tcs = new TaskCompletionSource<CoreServiceResponse>();
			_cts = cts;
		}
	}
}
