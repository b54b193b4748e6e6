/*
 * Download service that creates download files from a URL and a path, and starts a downloads
 * listener.
 */
namespace JaldaLin
{
    public interface IDownloadService : IDownloadServiceBase
	{
		IDownloadFile CreateDownloadFile(string url, string destinationPath);
		void StartDownloadsListener();
    }
}
