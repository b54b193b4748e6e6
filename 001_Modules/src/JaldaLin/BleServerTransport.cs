/*
 * Wraps a Bluetooth LE server in peripheral mode: it resolves the server, sets it up with the IDs
 * from the pass-on-control context and advertises under the given name. Incoming server data goes
 * into a BleReceiveBuffer, and each cumulative buffer result is raised as Received. Connection
 * state changes are passed on as OnIsConnectedChanged. The owner has to call ClearBuffer once it
 * has handled a message, or later Received events keep carrying the old bytes.
 */
using System;

namespace JaldaLin {
    public class BleServerTransport {
        const string TAG = "Connection/BleServerTransport";

        readonly IBleServer _server;
        readonly BleReceiveBuffer _buffer;
        readonly string _name;

        public event Action<byte[]> Received;
        public event Action<bool> OnIsConnectedChanged;

        public BleServerTransport (string name)
        {
            // Errors during setup are only logged, so a failed constructor leaves the fields unset
            // instead of throwing.
            try {
                Logger.Info (TAG, "name:" + name);

                var ctx = BleContext.CreateForPassOnControl ();

                _server = SelmerelContainer.Current.Resolve<IBleServer> ();
                // Init takes the characteristic, service and descriptor IDs from the context
                // before the handlers are attached.
                _server.Init (ctx.ReceiveCharacteristicId, ctx.ServiceId, ctx.DescriptorId);
                _name = name;

                _server.StateChanged += ServerStateChangedHandler;
                _server.DataReceived += ServerDataReceivedHandler;

                _buffer = new BleReceiveBuffer ();
                _buffer.DataReceivedAction += BufferReceivedHandler;
            } catch (Exception e) {
                Logger.Error (TAG, e.Message);
            }
        }

        void ServerStateChangedHandler (bool isConnected)
        {
            Logger.Info (TAG, $"IsConnected:{isConnected}");
            OnIsConnectedChanged?.Invoke (isConnected);
        }

        void BufferReceivedHandler (byte[] bytes)
        {
            Logger.Info (TAG, $"bytes received:{bytes.Length}");
            // The bytes are the buffer's concatenation since the last ClearBuffer, not the single
            // fragment just received.
            Received?.Invoke (bytes);
        }

        void ServerDataReceivedHandler (byte[] data)
        {
            _buffer.OnDataReceived (data);
        }

        public void StartAdvertising ()
        {
            Logger.Info (TAG);

            _server.StartAdvertising (_name);
        }

        public void StopAdvertising ()
        {
            Logger.Info (TAG);

            _server.StopAdvertising ();
        }

        public void ClearBuffer ()
        {
            _buffer.Clear ();
        }
    }
}
