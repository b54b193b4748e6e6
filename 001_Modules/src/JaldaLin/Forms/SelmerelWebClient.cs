/*
 * A WebClient whose string download can be cancelled with a token. Registering CancelAsync aborts
 * the pending request on cancellation, and disposing the registration after the await stops later
 * cancellations from reaching the client.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    public class SelmerelWebClient : WebClient
    {
        public async Task<string> DownloadStringTaskAsync(string url, CancellationToken cancellationToken)
        {
            var uri = new Uri(url);
                
            using (cancellationToken.Register(CancelAsync))
                return await base.DownloadStringTaskAsync(uri);
        }
    }
}
