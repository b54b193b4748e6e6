using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>Listens on one port: datagrams of UdpPeerSender are peers found (giver); a setup that
    /// UdpConfigSender streams over TCP on the same port is received (taker): length (int32), header up to
    /// 20 bytes, then the data.</summary>
    public class UdpPeerReceiver : IPeerScanner, IPeerConfigReceiver
    {
        private const string TAG = "PassControlLogging/UdpPeerReceiver";
        public const int HEADER = 20;

        private readonly int _port;
        private CancellationTokenSource _cts;

        public event Action<Peer> Discovered;
        public event Action<byte[]> ConfigReceived;
        public event Action<bool> StateChanged;

        public UdpPeerReceiver(int port)
        {
            _port = port;
        }

        public void Start()
        {
            Logger.Info(TAG, $"port:{_port}");
            Stop();
            var cts = _cts = new CancellationTokenSource();
            if (Discovered != null)
            {
                Task.Run(() => ListenPeers(cts.Token));
            }
            if (ConfigReceived != null)
            {
                Task.Run(() => ListenConfig(cts.Token));
            }
        }

        public void Stop()
        {
            _cts?.Cancel();
            _cts = null;
        }

        private async Task ListenPeers(CancellationToken token)
        {
            try
            {
                using (var udp = new UdpClient(new IPEndPoint(IPAddress.Any, _port)))
                {
                    while (!token.IsCancellationRequested)
                    {
                        var result = await udp.ReceiveAsync(token);
                        var text = Encoding.UTF8.GetString(result.Buffer);
                        if (text.StartsWith(UdpPeerSender.PREFIX))
                        {
                            var peer = new Peer { Name = text.Substring(UdpPeerSender.PREFIX.Length), NetworkAddress = result.RemoteEndPoint.Address.ToString() };
                            Discovered?.Invoke(peer);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e.Message);
            }
        }

        private async Task ListenConfig(CancellationToken token)
        {
            var listener = new TcpListener(IPAddress.Any, _port);
            try
            {
                listener.Start();
                while (!token.IsCancellationRequested)
                {
                    using (var client = await listener.AcceptTcpClientAsync(token))
                    using (var stream = client.GetStream())
                    {
                        StateChanged?.Invoke(true);
                        var all = new MemoryStream();
                        await stream.CopyToAsync(all, token);
                        StateChanged?.Invoke(false);
                        var bytes = all.ToArray();
                        var length = BitConverter.ToInt32(bytes, 0);
                        Logger.Info(TAG, $"received:{bytes.Length}, length:{length}");
                        if (length > 0 && bytes.Length >= HEADER + length)
                        {
                            ConfigReceived?.Invoke(bytes.AsSpan(HEADER, length).ToArray());
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e.Message);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
