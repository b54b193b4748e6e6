/*
 * Sends payloads of type T as single UTF-8 JSON datagrams to an address on one fixed port, and
 * listens on that same port. Each datagram received is deserialized to T and raised through
 * Receive on a callback thread. Start opens the listener and Stop closes it. The receive loop
 * re-arms itself after every datagram until the listener field is cleared. Errors are logged
 * rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;

namespace JaldaLin
{
    public class UdpBroadcaster<T>
    {
       private const string TAG = "UdpBroadcaster";

        public event Action<T> Receive;

        private readonly int _port;
        private UdpClient _receiver;

        public UdpBroadcaster(int port)
        {
            _port = port;
        }

        public void Start()
        {
            if (_receiver != null)
            {
                Debugger.Break();
                return;
            }
            
            _receiver = new UdpClient(_port) {EnableBroadcast = true};
            StartReceive();
        }

        public void Stop()
        {
            // The field is cleared before Close, so a callback fired by the close sees null and
            // returns without re-arming.
            var receiver = _receiver;
            _receiver = null;
            receiver?.Close();
        }

        public void Send(string address, T payload)
        {
            try
            {
                // A null or empty address falls back to PeerNetwork.Address.
                var ip = string.IsNullOrEmpty(address) ? PeerNetwork.Address : IPAddress.Parse(address);

                var json = JsonConvert.SerializeObject(payload);
                var buffer = Encoding.UTF8.GetBytes(json);

                // A fresh client is used for each send, with broadcast enabled so that a broadcast
                // address is accepted as a target.
                using (var receiver = new UdpClient() { EnableBroadcast = true })
                {
                    var endpoint = new IPEndPoint(ip, _port);
                    receiver.Send(buffer, buffer.Length, endpoint);
                }
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
                Debugger.Break();
            }
        }

        private void StartReceive()
        {
            _receiver.BeginReceive(ReceivedHandler, new object());
        }

        private void ReceivedHandler(IAsyncResult ar)
        {
            if (_receiver == null)
            {
                return;
            }
            
            try
            {
                var ep = new IPEndPoint(IPAddress.Any, _port);
                var buffer = _receiver.EndReceive(ar, ref ep);

                var s = Encoding.UTF8.GetString(buffer);
                var payload = JsonConvert.DeserializeObject<T>(s);
                OnReceive(payload);
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
                if (Debugger.IsAttached) Debugger.Break();
            }
            finally
            {
                // Re-arming in finally keeps the loop running after a malformed datagram; it stops
                // only once Stop has cleared the field.
                if (_receiver != null)
                {
                    StartReceive();
                }
            }
        }

        private void OnReceive(T payload)
        {
            Receive?.Invoke(payload);
        }
    }
}
