using System;

using SQLite;

namespace JaldaLin
{
	public partial class SelmerelConnection
	{
		// The app writes from the main thread and from the acks worker; sqlite-net's savepoints are one stack per
		// connection, so one transaction at a time.
		public new void RunInTransaction(Action action)
		{
			lock (this)
			{
				base.RunInTransaction(action);
			}
		}
	}
}
