using System;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>Finds the network address of a Wi-Fi bridge by its name with an Art-Net search (BridgeScannerArtNet).</summary>
    public static class WifiArtNet
    {
        private const string TAG = "Connection/WifiArtNet";
        private const int SEARCH_TIMEOUT = 6000;

        public static async Task<string> GetBridgeAddressWithArtNetSearch(string name, CancellationToken token, bool throwOnTimeout)
        {
            Logger.Info(TAG, $"name:{name}");
            var tcs = new TaskCompletionSource<string>();
            var scanner = new BridgeScannerArtNet();
            scanner.StartScan(scan =>
            {
                if (scan.Name == name)
                {
                    tcs.TrySetResult(scan.Id);
                }
            });
            try
            {
                var done = await Task.WhenAny(tcs.Task, Task.Delay(SEARCH_TIMEOUT, token));
                if (done == tcs.Task)
                {
                    return tcs.Task.Result;
                }
            }
            finally
            {
                scanner.StopScan();
            }
            if (throwOnTimeout && !token.IsCancellationRequested)
            {
                throw new Exception($"{name} not found on the network");
            }
            return null;
        }
    }
}
