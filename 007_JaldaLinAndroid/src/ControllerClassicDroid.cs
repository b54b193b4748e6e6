using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;

namespace JaldaLin
{
    // The SelmerelBox over classic Bluetooth: an RFCOMM (SPP) stream; replies are cut at "</reply>\n".
    public class ControllerClassicDroid : ControllerBluetooth
    {
        private const string TAG = "Connection/ControllerClassicDroid";
        private const string SPP_UUID = "00001101-0000-1000-8000-00805f9b34fb";

        private readonly CommandReceiveBuffer _buffer = new CommandReceiveBuffer();
        private BluetoothSocket _socket;

        public ControllerClassicDroid()
        {
            Logger.Info(TAG);
            _buffer.Received += ProcessResponse;
        }

        public override bool IsBluetoothEnabled() => BluetoothAdapter.DefaultAdapter.IsEnabled;

        public override void Connect()
        {
            var address = Address;
            Logger.Info(TAG, $"address:{address}");
            Task.Run(() =>
            {
                try
                {
                    var device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(address);
                    var socket = device.CreateRfcommSocketToServiceRecord(Java.Util.UUID.FromString(SPP_UUID));
                    socket.Connect();
                    _buffer.Reset();
                    _socket = socket;
                    Task.Factory.StartNew(() => Read(socket), TaskCreationOptions.LongRunning);
                    SetState(ConnectionState.Connected);
                }
                catch (Exception e)
                {
                    Logger.Warn(TAG, e.Message);
                    SetState(ConnectionState.Disconnected);
                }
            });
        }

        private void Read(BluetoothSocket socket)
        {
            var bytes = new byte[1024];
            try
            {
                int count;
                while ((count = socket.InputStream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    _buffer.OnDataReceived(Encoding.UTF8.GetString(bytes, 0, count));
                }
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e.Message);
            }
            if (_socket == socket)
            {
                _socket = null;
                OnPeripheralDisconnected();
            }
        }

        public override void Disconnect()
        {
            Logger.Info(TAG);
            var socket = _socket;
            _socket = null;
            socket?.Close();
        }

        public override void Send(byte[] data)
        {
            try
            {
                _socket?.OutputStream.Write(data, 0, data.Length);
            }
            catch (IOException e)
            {
                Logger.Warn(TAG, e.Message);
            }
        }
    }
}
