using System;

namespace JaldaLin
{
    /// <summary>
    /// The state of the legacy update that LegacyUpdater reports to its pages.
    /// </summary>
    public class LegacyProgress
    {
        public LegacyState State { get; set; }
        public int BytesTotal { get; set; }
        public int BytesSent { get; set; }
        public string ErrorMessage { get; set; }

        public bool Success => State == LegacyState.FINISHED && BytesTotal > 0 && BytesSent >= BytesTotal;

        // in KB, as the progress slider counts
        public int GetProgress()
        {
            return BytesSent / 1024;
        }

        public string GetProgressString()
        {
            return $"{BytesSent / 1024} / {BytesTotal / 1024} KB";
        }
    }
}
