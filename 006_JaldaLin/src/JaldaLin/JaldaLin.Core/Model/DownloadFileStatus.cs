/*
 * Download states from INITIALIZED (0) through FAILED (6).
 */
namespace JaldaLin
{
    public enum DownloadFileStatus
    {
		INITIALIZED = 0,
        PENDING,
        RUNNING,
        PAUSED, 
        COMPLETED,
        CANCELED,
        FAILED
    }
}
