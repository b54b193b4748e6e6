/*
 * Base class for a retrying state machine driven by subclasses that override OnState. RunState
 * either calls OnState at once when the interval is 0, or arms the timer, whose handler then calls
 * OnState. OnStateChanged records when the current state began and clears the retry counter.
 * CanRunState counts attempts against a limit, and GetStateTime reports the milliseconds since the
 * last OnStateChanged.
 */
namespace JaldaLin
{
	public class DataBroadcaster
	{
		private const string TAG = "DataBroadcaster/DataBroadcaster";
		protected readonly CoreService _service;

		protected DataBroadcaster(CoreService service)
		{
			Logger.Info(TAG, "", ".ctor", 20);

			_service = service;
			_timer = new SelmerelTimer(TimerHandler);
		}

		protected void OnStateChanged()
		{
			Logger.Info(TAG, "", "OnStateChanged", 27);
			_stateTimeStamp = System.Environment.TickCount;
			ResetStateRetryCount();
		}

		protected void ResetStateRetryCount()
		{
			Logger.Info(TAG, "", "ResetStateRetryCount", 35);
			_stateRetryCount = 0;
		}

		protected bool CanRunState(int max)
		{
			_stateRetryCount++;
			// The counter is raised before the comparison, so with max 3 the first three calls
			// return true and the fourth returns false.
			var result = (_stateRetryCount <= max);
			Logger.Info(TAG, $"max:{max}, _stateRetryCount:{_stateRetryCount}, result:{result}", "CanRunState", 45);
			return result;
		}

		protected int GetStateTime()
		{
			// Both values are int ticks, and unchecked subtraction still gives the right elapsed
			// time when Environment.TickCount wraps around.
			var result = System.Environment.TickCount - _stateTimeStamp;
			Logger.Info(TAG, $"result:{result}", "GetStateTime", 53);
			return result;
		}

		private int _stateTimeStamp;
		private int _stateRetryCount;

		protected void RunState(int interval = 0)
		{
			Logger.Info(TAG, $"interval:{interval}", "RunState", 59);
			if (interval == 0)
			{
				OnState();
				return;
			}

			_timer.Change(interval);
		}

		protected void StopState()
		{
			Logger.Info(TAG, "", "StopState", 73);
			_timer.Stop();
		}

		private readonly SelmerelTimer _timer;

		private void TimerHandler(object state)
		{
			Logger.Info(TAG, "", "TimerHandler", 79);
			OnState();
		}

		protected virtual void OnState()
		{
			Logger.Info(TAG, "", "OnState", 85);
		}
	}

}
