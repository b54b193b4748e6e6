using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using JaldaLin.Modules.RemoteControl.Templates;

namespace JaldaLin
{
    /// <summary>
    /// The browser remote control: a web server on the address and port of the preferences that serves the targets
    /// page and the API its page calls (selecting a target).
    /// </summary>
    public class RemoteControl : IRemoteControl
    {
        private const String TAG = "RemoteControl";

        private const String Script = "<script>function api_targets_select(id) { fetch('/api/targets/select?id=' + id).then(function () { location.reload(); }); }</script>\n";

        private HttpListener _listener;

        public bool IsStarted => _listener != null;

        public String GetUrl()
        {
            return $"http://{SelmerelPref.remotecontrol_host}:{SelmerelPref.remotecontrol_port}/";
        }

        public void Start()
        {
            if (IsStarted) return;
            Logger.Info(TAG, GetUrl());
            var listener = new HttpListener();
            listener.Prefixes.Add(GetUrl());
            listener.Start();
            _listener = listener;
            Task.Run(() => Serve(listener));
        }

        public void Stop()
        {
            Logger.Info(TAG);
            _listener?.Close();
            _listener = null;
        }

        public void StartStop()
        {
            if (IsStarted) Stop();
            else Start();
        }

        private async Task Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            String body;
            try
            {
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/":
                        response.ContentType = "text/html; charset=utf-8";
                        body = "<html><body>\n" + new Targets { Html = new RemoteControlHtml() }.GenerateString() + Script + "</body></html>";
                        break;
                    case "/api/targets/select":
                        response.ContentType = "application/json";
                        var id = int.Parse(context.Request.QueryString["id"] ?? "0");
                        var result = SelmerelContainer.Current.Resolve<IUserActions_Api>().SelectTarget(id, context.Request.QueryString["name"], 0, 0);
                        body = Newtonsoft.Json.JsonConvert.SerializeObject(result);
                        break;
                    default:
                        response.StatusCode = 404;
                        body = "not found";
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Info(TAG, e.Message);
                response.StatusCode = 500;
                body = e.Message;
            }
            var bytes = Encoding.UTF8.GetBytes(body);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
