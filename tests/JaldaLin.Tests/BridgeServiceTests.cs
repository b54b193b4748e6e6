using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using JaldaLin;
using Xunit;

namespace JaldaLin.Tests
{
    // Pass-on control over the network, on 127.0.0.1 (the setting's default): the taking phone (the host, Sidebar →
    // Take Control) is found by its name, and the setup a giver sends it is offered, taken and restored by the splash.
    public class BridgeServiceTests
    {
        public BridgeServiceTests()
        {
        }

        [Fact]
        public async Task PassControl_TakerIsFoundAndItsSplashRestoresTheSetup()
        {
            const int port = 40001; // the port of the taker and giver pages
            using var host = StartTests.StartHost(Path.Combine(Path.GetTempPath(), "jaldalin-take-" + System.Guid.NewGuid()));
            var found = new TaskCompletionSource<Peer>();
            var giverScanner = new UdpPeerReceiver(port);
            giverScanner.Discovered += p => found.TrySetResult(p);
            giverScanner.Start();
            host.StandardInput.Write("wait 2\ntap #hamburger_button\ntap Take Control\n");
            host.StandardInput.Flush();
            var peer = await found.Task.WaitAsync(System.TimeSpan.FromSeconds(30));
            giverScanner.Stop();
            Assert.Equal(Xamarin.Essentials.DeviceInfo.Model, peer.Name);
            Assert.Equal("127.0.0.1", peer.NetworkAddress);

            // the setup: the default show with its red program renamed, gzipped behind the 20-byte header
            var show = new StreamReader(ResourceHelper.GetResourceStream("settings.jaldalin")).ReadToEnd().Replace("name=\"Red\"", "name=\"Given Red\"");
            var setup = new MemoryStream();
            using (var zip = new GZipStream(setup, CompressionMode.Compress, true))
                zip.Write(Encoding.UTF8.GetBytes(show));
            var packet = new byte[20 + setup.Length];
            System.BitConverter.GetBytes((int)setup.Length).CopyTo(packet, 0);
            setup.ToArray().CopyTo(packet, 20);
            await new UdpConfigSender(port).Send(peer.NetworkAddress, packet);

            string line;
            for (var shows = 0; shows < 300 && (line = host.StandardOutput.ReadLine()) != null && !line.Contains("Received control file!");)
                if (line == "================")
                {
                    await Task.Delay(100);
                    host.StandardInput.Write("show\n");
                    host.StandardInput.Flush();
                    shows++;
                }
            host.StandardInput.Write("answer Yes\nwait 1\nquit\n");
            host.StandardInput.Close();
            var taken = host.StandardOutput.ReadToEnd();
            Assert.True(host.WaitForExit(60000));
            Assert.Contains("finishing splash", taken);
            Assert.Contains("tile: Given Red", taken);
        }
    }
}
