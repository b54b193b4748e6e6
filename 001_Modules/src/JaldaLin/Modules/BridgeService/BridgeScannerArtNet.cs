using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    // Art-Net discovery of Wi-Fi bridges: ArtPoll to the address the setting "artnet_address" gives (default
    // 127.0.0.1), never a broadcast; every ArtPollReply whose short name is a bridge's name is offered.
    public class BridgeScannerArtNet : BridgeScanner
    {
        private const string TAG = "Connection/BridgeScannerArtNet";
        public const string AddressSetting = "artnet_address";
        public const int Port = 6454;

        private CancellationTokenSource _cts;

        public BridgeScannerArtNet() : base(BridgeScanFlags.ArtNet)
        {
        }

        public override bool IsScanning() => _cts != null;

        protected override void OnScanStart()
        {
            var cts = new CancellationTokenSource();
            _cts = cts;
            Task.Run(() => Poll(cts.Token));
        }

        protected override void OnScanStop()
        {
            _cts?.Cancel();
            _cts = null;
        }

        private async Task Poll(CancellationToken token)
        {
            var address = IPAddress.Parse(Xamarin.Essentials.Preferences.Get(AddressSetting, "127.0.0.1", null));
            Logger.Info(TAG, $"address:{address}");
            var poll = Encoding.ASCII.GetBytes("Art-Net\0").Concat(new byte[] { 0x00, 0x20, 0x00, 0x0E, 0x00, 0x00 }).ToArray();
            using (var udp = new UdpClient(0))
            {
                while (!token.IsCancellationRequested)
                {
                    using (var round = CancellationTokenSource.CreateLinkedTokenSource(token))
                    {
                        round.CancelAfter(2000);
                        try
                        {
                            await udp.SendAsync(poll, poll.Length, new IPEndPoint(address, Port));
                            while (true)
                            {
                                var reply = await udp.ReceiveAsync(round.Token);
                                OnReply(reply.Buffer);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                        }
                        catch (SocketException e)
                        {
                            Logger.Warn(TAG, e.Message);
                            await Task.Delay(2000, token).ContinueWith(t => { });
                        }
                    }
                }
            }
        }

        // ArtPollReply: "Art-Net\0", opcode 0x2100, node IP at 10, short name (18 bytes) at 26.
        private void OnReply(byte[] data)
        {
            if (data.Length < 44 || Encoding.ASCII.GetString(data, 0, 8) != "Art-Net\0" || data[8] != 0x00 || data[9] != 0x21)
            {
                return;
            }
            var ip = new IPAddress(data.Skip(10).Take(4).ToArray()).ToString();
            var name = Encoding.ASCII.GetString(data, 26, 18).TrimEnd('\0');
            if (SelmerelPeripheralHelper.GetSelmerelPeripheralProductKey(name).ProdId == 0)
            {
                return;
            }
            Report(new BridgeScan(ip, name, BridgeScanFlags.ArtNet, 0));
        }
    }
}
