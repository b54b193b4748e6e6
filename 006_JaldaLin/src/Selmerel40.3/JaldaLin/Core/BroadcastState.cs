/*
 * Parses a text status reply about a broadcast into flags, an id and send counters, and turns it
 * into a progress figure from 0 to 100. FromString accepts "IDLE", or "ID " followed by eight hex
 * digits and then either "POST DELIVERY " or "SENDING x OF y"; any other text yields null. The two
 * static helpers parse first and then read the id or the progress, breaking into an attached
 * debugger and returning 0 when parsing fails.
 */
using System.Diagnostics;
using System.Globalization;

namespace JaldaLin
{
	public class BroadcastStatus
	{
		public bool Idle;
		public bool PostDelivery;
		public bool Sending;
		public uint Id;
		public int SendingCurrent;
		public int SendingTotal;

		private BroadcastStatus()
		{
		}

		public static uint GetBroadcastId(string value)
		{
			var status = FromString(value);
			if (status == null)
			{
				Debugger.Break();
				return 0;
			}

			return status.Id;
		}

		public static int GetBroadcastProgress(string value)
		{
			var status = FromString(value);
			if (status == null)
			{
				Debugger.Break();
				return 0;
			}

			return status.GetBroadcastProgress();
		}

		public static BroadcastStatus FromString(string value)
		{
			var result = new BroadcastStatus();

			if (value.Equals("IDLE"))
			{
				result.Idle = true;
				return result;
			}

			if (!value.StartsWith("ID "))
				return null;

			try
			{
				// The id must be the eight characters after "ID ", and Substring(12) then skips
				// that prefix, the id and one separator character. Any shorter string throws here
				// and yields null. For example, "ID 0000002A SENDING 3 OF 10" gives Id 42 and
				// leaves "SENDING 3 OF 10".
				var id = value.Substring(3).Substring(0, 8);
				result.Id = uint.Parse(id, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				value = value.Substring(12);
			}
			catch
			{
				Debugger.Break();
				return null;
			}

			if (value.StartsWith("POST DELIVERY "))
			{
				result.PostDelivery = true;
				return result;
			}

			if (value.StartsWith("SENDING "))
			{
				result.Sending = true;
				value = value.Substring(8);
				// Both counts must be present, so "SENDING 3 OF 10" splits into "3" and "10"; a
				// missing count or text that won't parse falls through to null.
				var parts = value.Split(new[] { " OF " }, System.StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length != 2)
					return null;

				try
				{
					result.SendingCurrent = int.Parse(parts[0]);
					result.SendingTotal = int.Parse(parts[1]);
					return result;
				}
				catch { }
			}

			return null;
		}

		private int GetBroadcastProgress()
		{
			if (Idle)
				return 100;

			if (PostDelivery)
				return 99;

			if (Sending)
			{
				var result = 0;
				// A total of zero gives 0 rather than dividing; 3 of 10 rounds to 30, while 199 of
				// 200 rounds to 100 and is then capped at 99, so only Idle ever reports 100.
				if (SendingTotal != 0)
					result = (int)System.Math.Round((100.0 * SendingCurrent) / SendingTotal);

				if (result > 99)
					result = 99;

				return result;
			}

			Debugger.Break();
			return 0;
		}
	}
}
