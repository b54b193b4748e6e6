using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using JaldaLin.Modules.RemoteControl.Templates;

namespace JaldaLin
{
    /// <summary>
    /// The browser remote control: a web server on the address and port of the preferences that serves the targets
    /// page, its images and the API: each route hands its request on to a method of the registered caller APIs.
    /// </summary>
    public class RemoteControl : IRemoteControl
    {
        private const String TAG = "RemoteControl";

        private const String Script = "<script>function api_targets_select(id) { fetch('/api/targets/select?id=' + id).then(function () { location.reload(); }); }</script>\n";

        // The API's routes, named as the page's api_targets_select names /api/targets/select; the arguments are the
        // method's parameters by name from the query string
        private static readonly Dictionary<String, (Type Api, String Method)> Routes = new Dictionary<String, (Type, String)>
        {
            ["/api/status/get"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.GetStatus)),
            ["/api/programs/list"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.GetPrograms)),
            ["/api/programs/tile"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.GetProgramTile)),
            ["/api/programs/launch"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.Launch)),
            ["/api/targets/list"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.GetTargets)),
            ["/api/targets/get"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.GetTarget)),
            ["/api/targets/select"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.SelectTarget)),
            ["/api/targets/brightness"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.SetBrightness)),
            ["/api/brightness/list"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.GetBrightnessTargets)),
            ["/api/power/set"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.SetPower)),
            ["/api/dev/action"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.DevAction)),
            ["/api/log/get"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.GetLog)),
            ["/api/log/clear"] = (typeof(IUserActions_Api), nameof(IUserActions_Api.ClearLog)),
            ["/api/bridges/list"] = (typeof(IUserActions_Connection), nameof(IUserActions_Connection.GetBridges)),
            ["/api/bridges/connect"] = (typeof(IUserActions_Connection), nameof(IUserActions_Connection.Connect)),
            ["/api/bridges/disconnect"] = (typeof(IUserActions_Connection), nameof(IUserActions_Connection.Disconnect)),
            ["/api/test/tree"] = (typeof(IUserActions_Test), nameof(IUserActions_Test.Tree)),
            ["/api/test/list"] = (typeof(IUserActions_Test), nameof(IUserActions_Test.List)),
            ["/api/test/start"] = (typeof(IUserActions_Test), nameof(IUserActions_Test.Start)),
            ["/api/test/info"] = (typeof(IUserActions_Test), nameof(IUserActions_Test.Info)),
            ["/api/test/tap"] = (typeof(IUserActions_Test), nameof(IUserActions_Test.Tap)),
            ["/api/test/scroll"] = (typeof(IUserActions_Test), nameof(IUserActions_Test.ScrollToPosition)),
            ["/api/test/back"] = (typeof(IUserActions_Test), nameof(IUserActions_Test.Back)),
            ["/api/test/dismissalert"] = (typeof(IUserActions_Test), nameof(IUserActions_Test.DismissAlert)),
        };

        private static readonly String[] Lookups = { "id", "uuid", "name", "page", "tile" };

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
            var path = context.Request.Url.AbsolutePath;
            String body;
            try
            {
                switch (path)
                {
                    case "/":
                        response.ContentType = "text/html; charset=utf-8";
                        body = "<html><body>\n" + new Targets { Html = new RemoteControlHtml() }.GenerateString() + Script + "</body></html>";
                        break;
                    case var _ when path.StartsWith("/images/") && ResourceHelper.GetResourceStream("Images." + path.Substring(8)) is Stream image:
                        response.ContentType = "image/png";
                        using (image)
                        {
                            image.CopyTo(response.OutputStream);
                        }
                        response.Close();
                        return;
                    case var _ when Routes.TryGetValue(path, out var route):
                        // the method of that name whose parameters a request can give (the PNG's stream is the response)
                        var method = route.Api.GetMethods().First(m => m.Name == route.Method && m.GetParameters().All(p => p.ParameterType == typeof(Stream) || TypeDescriptor.GetConverter(p.ParameterType).CanConvertFrom(typeof(String))));
                        var query = context.Request.QueryString;
                        // an argument is missing when the request doesn't give it and the method has no default for it; the
                        // names of a target or program (id, uuid, name, page, tile) stand for each other: one is enough
                        var missing = method.GetParameters().FirstOrDefault(p => p.ParameterType != typeof(Stream) && query[p.Name] == null && !p.HasDefaultValue
                            && !(Lookups.Contains(p.Name) && Lookups.Any(l => query[l] != null)));
                        if (missing != null)
                        {
                            response.StatusCode = 400;
                            body = "missing argument: " + missing.Name;
                            break;
                        }
                        var args = method.GetParameters().Select(p => p.ParameterType == typeof(Stream) ? response.OutputStream
                            : query[p.Name] != null ? TypeDescriptor.GetConverter(p.ParameterType).ConvertFromInvariantString(query[p.Name])
                            : p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
                        var api = SelmerelContainer.Current.Resolve<IServiceProvider>().GetService(route.Api);
                        response.ContentType = args.Contains(response.OutputStream) ? "image/png" : "application/json";
                        var result = method.Invoke(api, BindingFlags.DoNotWrapExceptions, null, args, null);
                        if (result is Task png)
                        {
                            png.Wait();
                            response.Close();
                            return;
                        }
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
