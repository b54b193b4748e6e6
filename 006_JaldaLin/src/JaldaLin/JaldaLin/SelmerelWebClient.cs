/*
 * Adds a string download that a CancellationToken can stop: while the request runs, cancelling the
 * token calls CancelAsync.
 */
namespace JaldaLin
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    public class SelmerelWebClient : WebClient
    {
        public async Task<string> DownloadStringTaskAsync(string url, CancellationToken cancellationToken)
        {
            var absoluteUrl = new Uri(url);
            // Disposing the registration removes the cancellation link once the download finishes.
            using (cancellationToken.Register(CancelAsync))
            {
                return await DownloadStringTaskAsync(absoluteUrl);
            }
        }
    }
}
