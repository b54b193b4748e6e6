/*
 * Holds one cumulative progress report for a download, as created after each chunk by
 * CreateDownloadTask.
 */
namespace PelreZo
{
	public class DownloadBytesProgress
	{
		public DownloadBytesProgress(string fileName, int bytesReceived, int totalBytes)
		{
			Filename = fileName;
			BytesReceived = bytesReceived;
			TotalBytes = totalBytes;
		}

		public int TotalBytes { get; private set; }
		public int BytesReceived { get; private set; }

		/// <summary>
		/// Returns a fraction, not a percent: 1024 of 4096 bytes gives 0.25.
		/// </summary>
		public float PercentComplete
		{
			get
			{
				return (float)BytesReceived / (float)TotalBytes;
			}
		}

		public string Filename { get; private set; }

		public bool IsFinished
		{
			get
			{
				return BytesReceived == TotalBytes;
			}
		}
	}

}
