using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>A bridge over Wi-Fi: a TCP connection to its network address (port: the setting "wifi_bridge_port"),
    /// commands written as they are, every line the bridge writes is a response.</summary>
    public class WifiController : IController2
    {
        private const string TAG = "Connection/WifiController";
        private const int DEFAULT_PORT = 40300;

        private readonly List<ControllerError> _errors = new List<ControllerError>();
        private IControllerClient _client;
        private TcpClient _tcp;
        private StreamReader _reader;
        private TaskCompletionSource<string> _pending;

        public void Init(IControllerClient client)
        {
            _client = client;
        }

        public void Open()
        {
        }

        public void Close()
        {
            _tcp?.Close();
            _tcp = null;
        }

        public async Task<ConnectResult> Connect(string address, CancellationToken token)
        {
            var port = Xamarin.Essentials.Preferences.Get("wifi_bridge_port", DEFAULT_PORT, null);
            Logger.Info(TAG, $"address:{address}, port:{port}");
            try
            {
                _tcp = new TcpClient();
                await _tcp.ConnectAsync(address, port, token);
                _reader = new StreamReader(_tcp.GetStream(), Encoding.UTF8);
                _ = Task.Run(() => Read(_tcp, _reader));
                return new ConnectResult { Success = true };
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                Logger.Warn(TAG, e.Message);
                _errors.Add(new ControllerError(ControllerErrorType.WifiError, e.Message));
                Close();
                return new ConnectResult();
            }
        }

        public Task<bool> Disconnect(CancellationToken token)
        {
            Logger.Info(TAG);
            Close();
            return Task.FromResult(true);
        }

        public void Send(byte[] data)
        {
            try
            {
                _tcp?.GetStream().Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e.Message);
            }
        }

        public Task<string> SendAsync(byte[] data)
        {
            _pending = new TaskCompletionSource<string>();
            Send(data);
            return _pending.Task;
        }

        public void ClearErrors()
        {
            _errors.Clear();
        }

        public IEnumerable<ControllerError> GetErrors() => _errors;

        private async Task Read(TcpClient tcp, StreamReader reader)
        {
            try
            {
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    var pending = _pending;
                    _pending = null;
                    if (pending != null)
                    {
                        pending.TrySetResult(line);
                    }
                    else
                    {
                        _client?.OnResponse(line);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Info(TAG, e.Message);
            }
            if (tcp == _tcp)
            {
                _client?.OnPeripheralDisconnected(false);
            }
        }
    }
}
