/*
 * Progress data reported by ForegroundDownloader: the bytes of the current file and the count of
 * finished files. One instance is shared across the firmware files and updated as they proceed.
 */
namespace JaldaLin
{
    public class DownloadProgressArgs
    {
        public DownloadProgressArgs(string fileName = null, int bytesReceived = 0, int totalBytes = 0, 
            int totalCount = 0, int completeCount = 0, string source = null)
        {
            FileName = fileName;
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
            FilesTotalCount = totalCount;
            FilesCompleteCount = completeCount;
            Source = source;
        }

        public int TotalBytes { get; set; }
        public int BytesReceived { get; set; }
        public int FilesTotalCount { get; }
        public int FilesCompleteCount { get; set; }

        /// <summary>
        /// Both counts are shown plus one: 0 complete of a total of 3 gives "1/4".
        /// </summary>
        public string FilesCompletionString => $"{FilesCompleteCount + 1}/{FilesTotalCount + 1}";
        /// <summary>
        /// Gives a fraction from 0 to 1, not a percentage. With TotalBytes 0 the float division
        /// yields NaN or infinity.
        /// </summary>
        public float PercentCompleteBytes => (float)BytesReceived / TotalBytes;

        public string FileName { get; set; }
        public string Source { get; set; }
    }
}
