using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JaldaLin;
using Xunit;

namespace JaldaLin.Tests
{
    // Pass-on control over the network, on 127.0.0.1 (the setting's default): a taking phone is found by its
    // name, and the setup a giver sends arrives without the 20-byte header. BridgeService/CoreService tests wait
    // for CoreService to come into the build.
    public class BridgeServiceTests
    {
        public BridgeServiceTests()
        {
        }

        [Fact]
        public async Task PassControl_TakerIsFoundAndReceivesTheSetup()
        {
            const int port = 40051;
            var found = new TaskCompletionSource<Peer>();
            var received = new TaskCompletionSource<byte[]>();
            var giverScanner = new UdpPeerReceiver(port);
            giverScanner.Discovered += p => found.TrySetResult(p);
            var taker = new UdpPeerSender("Phone B", port);
            giverScanner.Start();
            taker.Start();
            var peer = await found.Task.WaitAsync(System.TimeSpan.FromSeconds(5));
            taker.Stop();
            giverScanner.Stop();
            Assert.Equal("Phone B", peer.Name);
            Assert.Equal("127.0.0.1", peer.NetworkAddress);

            var takerReceiver = new UdpPeerReceiver(port + 1);
            takerReceiver.ConfigReceived += b => received.TrySetResult(b);
            takerReceiver.Start();
            await Task.Delay(200);
            var setup = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            var packet = new byte[20 + setup.Length];
            System.BitConverter.GetBytes(setup.Length).CopyTo(packet, 0);
            setup.CopyTo(packet, 20);
            await new UdpConfigSender(port + 1).Send(peer.NetworkAddress, packet);
            Assert.Equal(setup, await received.Task.WaitAsync(System.TimeSpan.FromSeconds(5)));
            takerReceiver.Stop();
        }
    }
}
