/*
 * Tracks one batch of per-device commands through the states New, Transmitting, Failed and
 * Success, and answers the owning observer's polling about progress. The observer adds items,
 * repeatedly pulls up to ten New commands to send, feeds incoming acks into OnAckReceived, and
 * calls Clear to time out stale sends. The counting methods all read the same list. Items are
 * never removed, so the total stays fixed for the queue's life.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JaldaLin
{
	public partial class MultiUuidObserver2
	{
		private class Queue
		{
			private readonly List<Item> _items;

			public Queue()
			{
				_items = new List<Item>();
			}

			public override string ToString()
			{
				var sb = new StringBuilder();
				sb.AppendLine("{{{{{");
				for (int i = 0; i < _items.Count; i++)
				{
					sb.AppendLine($"{i}) {_items[i]}");
				}
				sb.AppendLine("}}}}}");
				return sb.ToString();
			}

			public void Add(Item item)
			{
				_items.Add(item);
			}

			/// <summary>
			/// Returns every item not yet Success, which includes New and Transmitting items as
			/// well as Failed ones.
			/// </summary>
			public IEnumerable<BoxCommand> GetRetryCommands()
			{
				var items = _items.Where(i => i.State != Item.States.Success);
				var commands = items.Select(i => i.Command);
				return commands;
			}

			public IEnumerable<BoxCommand> GetTransmitCommands()
			{
				// ToArray makes the state change below happen now, not when the caller enumerates.
				// With 25 New items, three calls hand out 10, 10 and then 5 commands.
				var transmits = _items.Where(i => i.State == Item.States.New).Take(10).ToArray();
				foreach (var transmit in transmits)
				{
					transmit.State = Item.States.Transmitting;
					transmit.Timestamp = Environment.TickCount;
				}
				var commands = transmits.Select(i => i.Command);
				return commands;
			}

			public void Clear()
			{
				// Removes nothing: any send whose TickCount age is over 15000 ms is marked Failed,
				// so a device that never acks still ends the batch.
				var items = _items.Where(i => i.State == Item.States.Transmitting);
				foreach (var item in items)
				{
					var expired = Environment.TickCount - item.Timestamp > 15000;
					if (expired)
					{
						item.State = Item.States.Failed;
					}
				}
			}

			public int GetTotal()
			{
				var total = _items.Count;
				return total;
			}

			public int GetCompleted()
			{
				var completed = _items.Count(i => i.State == Item.States.Success || i.State == Item.States.Failed);
				return completed;
			}

			public int GetFailed()
			{
				// Counts New and Transmitting items too, so it equals the number of Failed items
				// only once IsFinished is true.
				var failed = _items.Count(i => i.State != Item.States.Success);
				return failed;
			}

			public bool IsTransmitting()
			{
				var transmitting = _items.Any(i => i.State == Item.States.Transmitting);
				return transmitting;
			}

			public bool IsFinished()
			{
				var finished = _items.All(i => i.State == Item.States.Success || i.State == Item.States.Failed);
				return finished;
			}

			public void OnAckReceived(AckData data)
			{
				if (!data.isSpecial)
				{
					return;
				}

				// An rssi of 127 marks every item with this uuid Failed, whatever its ack type.
				var exception = data.rssi == 127;

				foreach (var item in _items)
				{
					if (item.Uuid == data.uuid)
					{
						if (exception)
						{
							item.State = Item.States.Failed;
						}
						else if (item.AckType == data.ackType)
						{
							// This also applies to an item that Clear has already timed out to
							// Failed, turning it into Success.
							item.State = Item.States.Success;
						}
					}
				}
			}

			public class Item
			{
				public BoxCommand Command;
				public int Timestamp;
				public long Uuid;
				public int AckType;
				public States State;

				public enum States
				{
					New,
					Transmitting,
					Failed,
					Success,
				}

				public override string ToString()
				{
					return $"Timestamp:{Timestamp}, Uuid:{Uuid}, AckType:{AckType}, State:{State}";
				}
			}
		}
	}
}
