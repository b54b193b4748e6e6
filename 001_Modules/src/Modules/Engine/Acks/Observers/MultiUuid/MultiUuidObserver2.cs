/*
 * Runs one send session. It builds a Queue from the commands and registers with AckReceiver for
 * acks. Once a second it sends a new batch whenever nothing is in flight, reports progress and
 * expires stale sends, until every item has ended. Because Start is async void and returns at its
 * first await, the result goes back through the sender's OnFinished. Stop cancels the loop, and
 * GetRetryCommands reads the last queue afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
	public partial class MultiUuidObserver2 : IMultiUuidObserver, IAckObserver, IAckObserver2
	{
		private readonly MultiUuidSenderAsync _sender;
		private CancellationTokenSource _cts;
		private Queue _queue;

		public MultiUuidObserver2(MultiUuidSenderAsync sender)
		{
			_sender = sender;
		}

		/// <summary>
		/// The first target of each command must be a device of type Special, or the whole queue is
		/// null. The ack type to wait for is the command's param 603, parsed as hexadecimal.
		/// </summary>
		private Queue CreateQueue(IEnumerable<BoxCommand> commands)
		{

			try
			{
				var queue = new Queue();
				foreach (var command in commands)
				{
					var target = command.TargetList?.FirstOrDefault();
					if (target == null || (int)target.Type != (int)DeviceTypes.Special)
					{
						throw new Exception();
					}
					target.IsSpecialUuid = true;
					int ackType = Int32.Parse(command.Params[603], NumberStyles.HexNumber);
					var item = new Queue.Item
					{
						Uuid = target.LightUuid,
						AckType = ackType,
						Command = command,
						State = Queue.Item.States.New,
					};
					queue.Add(item);
				}
				return queue;
			}
			catch (Exception e)
			{
				Debugger.Break();
				return null;
			}
		}

		public async void Start(IEnumerable<BoxCommand> commands)
		{
			AckReceiver.Current.AddObserver(this);
			var cancelled = false;
			try
			{
				if (_cts != null)
				{
					Debugger.Break();
				}
				_cts = new CancellationTokenSource();
				_queue = CreateQueue(commands);

				while (true)
				{
					// A new batch waits until every command in the previous one has succeeded,
					// failed or timed out, so at most ten commands are in flight.
					if (!_queue.IsTransmitting())
					{
						var transmit = _queue.GetTransmitCommands().ToArray();
						if (transmit.Length > 0)
						{
							CoreService.Current.SendCommandsBatch(transmit);
						}
					}
					var completed = _queue.GetCompleted();
					var total = _queue.GetTotal();
					// Failed items are already counted inside completed, so 0 is passed for
					// failed.
					_sender.OnProgress(completed, 0, total);
					if (_queue.IsFinished())
					{
						await Task.Delay(1000, _cts.Token);
						break;
					}

					await Task.Delay(1000, _cts.Token);
					// Expires sends older than 15 s after each one-second wait.
					_queue.Clear();
				}
			}
			catch (TaskCanceledException e)
			{
				cancelled = true;
			}
			catch (Exception e)
			{
				Debugger.Break();
			}
			finally
			{
				AckReceiver.Current.RemoveObserver(this);
				_cts = null;

				// -1 means the session was cancelled or the queue could not be built. A null queue
				// makes the loop throw into the general catch, so it also ends here.
				var failed = cancelled || _queue == null ? -1 : _queue.GetFailed();
				_sender.OnFinished(failed);
			}
		}

		public void Stop()
		{
			_cts?.Cancel();
		}

		public IEnumerable<BoxCommand> GetRetryCommands()
		{
			var commands = _queue.GetRetryCommands();
			return commands;
		}

		void IAckObserver.OnAckReceived(AckData ack)
		{
			_queue.OnAckReceived(ack);
		}

		void IAckObserver2.OnAcksReceived(AckDataList acks)
		{
			foreach (var ack in acks)
			{
				_queue.OnAckReceived(ack);
			}
		}
	}
}
