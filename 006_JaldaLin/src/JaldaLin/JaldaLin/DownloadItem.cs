/*
 * Tracks one firmware entry from an index: its source, server URL, local destination and download
 * outcome.
 */
namespace JaldaLin
{
    public class DownloadItem
    {
        public enum States
        {
            None,
            Downloaded,
            Failed,
        }

        public string Url { get; set; }

        public string DestinationPath { get; set; }

        public FirmwareSource Source { get; }

        /// <summary>
        /// Stays None until its download ends, and then becomes Downloaded or Failed.
        /// </summary>
        public States State { get; set; } = States.None;

        public DownloadItem(FirmwareSource source)
        {
            Source = source;
        }

        public string DebugDescription()
        {
            return $"State:{State}, Source:{Source.DebugDescription()}, Url:{Url}, DestinationPath:{DestinationPath}";
        }
    }
}
