/*
 * Callback contract for acknowledgements, one method per ack type. Each method receives the
 * sender's uuid and an isSpecial flag, except OnACK016, which reports a page of uuids together
 * with page and light counts.
 */
namespace JaldaLin
{
	public interface IAckReceiverListener : IListener
	{
		void OnACK200(long uuid, bool isSpecial, int command, int result1, int result2, int result3, int result4);
		void OnACK001(long uuid, bool isSpecial, ILight l);
		void OnACK015(long uuid, bool isSpecial, int token);
		void OnACK002(long uuid, bool isSpecial, string name, bool isLocked);
		void OnTimeout(long uuid, bool isSpecial);
		void OnAckReceived(long uuid, bool isSpecial, int ackType);

		void OnACK016(int totalPages, int currentPage, int lightsCount, System.Collections.Generic.IEnumerable<long> uuids);
	}
}
