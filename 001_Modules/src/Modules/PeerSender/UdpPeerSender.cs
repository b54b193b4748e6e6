using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>The taking phone tells givers it is there: its name in a datagram every second (PeerNetwork.Address).</summary>
    public class UdpPeerSender : IPeerAdvertiser
    {
        private const string TAG = "PassControlLogging/UdpPeerSender";
        public const string PREFIX = "JALDALIN_PEER:";
        private const int INTERVAL = 1000;

        private readonly string _name;
        private readonly int _port;
        private CancellationTokenSource _cts;

        public UdpPeerSender(string name, int port)
        {
            _name = name;
            _port = port;
        }

        public void Start()
        {
            Logger.Info(TAG, $"name:{_name}, port:{_port}");
            Stop();
            var cts = _cts = new CancellationTokenSource();
            Task.Run(() => Run(cts.Token));
        }

        public void Stop()
        {
            _cts?.Cancel();
            _cts = null;
        }

        private async Task Run(CancellationToken token)
        {
            var bytes = Encoding.UTF8.GetBytes(PREFIX + _name);
            using (var udp = new UdpClient())
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        await udp.SendAsync(bytes, bytes.Length, new IPEndPoint(PeerNetwork.Address, _port));
                        await Task.Delay(INTERVAL, token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception e)
                    {
                        Logger.Warn(TAG, e.Message);
                        await Task.Delay(INTERVAL, token).ContinueWith(t => { });
                    }
                }
            }
        }
    }
}
