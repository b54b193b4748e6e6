using System.Net.Sockets;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>The giving phone sends the setup to a taker's address: one TCP stream to the port UdpPeerReceiver
    /// listens on.</summary>
    public class UdpConfigSender : IPeerConfigSender
    {
        private const string TAG = "PassControlLogging/UdpConfigSender";

        private readonly int _port;

        public UdpConfigSender(int port)
        {
            _port = port;
        }

        public async Task Send(string address, byte[] bytes)
        {
            Logger.Info(TAG, $"address:{address}, bytes:{bytes.Length}");
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(address, _port);
                using (var stream = client.GetStream())
                {
                    await stream.WriteAsync(bytes, 0, bytes.Length);
                }
            }
        }
    }
}
