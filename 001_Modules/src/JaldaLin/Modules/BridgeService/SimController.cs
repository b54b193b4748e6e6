using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    // The app's own simulated bridge (BridgeScanFlags.Simulation): it connects after a short while, keeps the
    // parameters it is sent and answers every command line with one reply, as a bridge does.
    public class SimController : IController
    {
        private const string TAG = "Connection/SimController";
        private const int CONNECTING_INTERVAL = 500;
        private const int RESPONSE_INTERVAL = 20;
        public const string VERSION = "V5.8.1.U";

        private readonly Dictionary<int, string> _params = new Dictionary<int, string>();
        private readonly object _locker = new object();
        private IControllerClient _client;
        private Task _responses = Task.CompletedTask;
        private bool _connected;

        public void Init(IControllerClient client)
        {
            _client = client;
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        public async Task<ConnectResult> Connect(string address, CancellationToken token)
        {
            Logger.Info(TAG, $"address:{address}");
            await Task.Delay(CONNECTING_INTERVAL, token);
            _connected = true;
            return new ConnectResult { Success = true };
        }

        public Task<bool> Disconnect(CancellationToken token)
        {
            Logger.Info(TAG);
            _connected = false;
            return Task.FromResult(true);
        }

        public void Send(byte[] data)
        {
            if (!_connected)
            {
                return;
            }
            foreach (var line in Encoding.UTF8.GetString(data).Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                var reply = Reply(line);
                lock (_locker)
                {
                    _responses = _responses.ContinueWith(async _ =>
                    {
                        await Task.Delay(RESPONSE_INTERVAL);
                        _client?.OnResponse(reply);
                    }).Unwrap();
                }
            }
        }

        public void ClearErrors()
        {
        }

        public IEnumerable<ControllerError> GetErrors() => Enumerable.Empty<ControllerError>();

        // "s<n>[=<v>]&..." -> one <reply> with the value of every query and every set parameter.
        private string Reply(string line)
        {
            var sb = new StringBuilder("<?xml version=\"1.0\" ?>\n<reply>\n");
            foreach (var item in line.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = item.Split('=', 2);
                var key = pair[0];
                if (!int.TryParse(key.TrimStart('s', 'h'), out var param))
                {
                    continue;
                }
                string value;
                lock (_params)
                {
                    if (pair.Length > 1)
                    {
                        value = _params[param] = Uri.UnescapeDataString(pair[1]);
                    }
                    else if (!_params.TryGetValue(param, out value))
                    {
                        value = Query(param);
                    }
                }
                if (value != null)
                {
                    sb.Append($"<{key}>{value}</{key}>\n");
                }
            }
            return sb.Append("</reply>\n").ToString();
        }

        private static string Query(int param)
        {
            switch (param)
            {
                case 1002:
                    return VERSION;
                case 1000:
                    return "TX: IDLE";
                case 127:
                    return "100";
                default:
                    return null;
            }
        }
    }
}
