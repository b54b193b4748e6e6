/*
 * Progress sink for a file transfer: Start, int progress updates with messages, Finish with a
 * message, and an Aborted query.
 */
using System;

namespace JaldaLin
{
	public interface IFileTransferProgress
	{
		void Start();

		void Finish(string message);

		bool Aborted { get; }

		void Progress(int progress, string message);
	}
}
