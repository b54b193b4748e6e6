using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(JaldaLin.DownloadService_android))]

namespace JaldaLin
{
    /// <summary>
    /// The platform downloader behind IDownloadService: fetches each file over HTTP(S) into its destination path and
    /// reports COMPLETED or FAILED through DownloadEnded.
    /// </summary>
    public class DownloadService_android : IDownloadService
    {
        private const String TAG = "Downloads/DownloadService_android";
        private static readonly HttpClient _client = new HttpClient();
        private readonly List<IDownloadFile> _queue = new List<IDownloadFile>();

        public IEnumerable<IDownloadFile> Queue
        {
            get { lock (_queue) return _queue.ToList(); }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool Paused { get; set; }

        public IDownloadFile CreateDownloadFile(string url, string destinationPath)
        {
            return new DownloadFile(url, destinationPath);
        }

        public void StartDownloadsListener()
        {
            Logger.Info(TAG);
        }

        public void UpdateRestoredFiles(IDictionary<string, string> map)
        {
            // no system download queue survives the app here, so nothing is restored
            Logger.Info(TAG, $"count:{map.Count}");
        }

        public void Abort(IDownloadFile file)
        {
            (file as DownloadFile)?.Cancel();
        }

        public void AbortAll()
        {
            foreach (var file in Queue)
            {
                Abort(file);
            }
        }

        public void Start(IDownloadFile file)
        {
            lock (_queue)
            {
                _queue.Add(file);
            }
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, file));
            Task.Run(() => Download((DownloadFile)file));
        }

        private async Task Download(DownloadFile file)
        {
            var url = file.Url.StartsWith("http") ? file.Url : "https://" + file.Url;
            try
            {
                file.Status = DownloadFileStatus.PENDING;
                await Task.Delay(file.Delay, file.Token);
                while (Paused)
                {
                    await Task.Delay(500, file.Token);
                }
                file.Status = DownloadFileStatus.RUNNING;
                using (var response = await _client.GetAsync(url, file.Token))
                {
                    response.EnsureSuccessStatusCode();
                    var bytes = await response.Content.ReadAsByteArrayAsync();
                    File.WriteAllBytes(file.DestinationPath, bytes);
                }
                file.Status = DownloadFileStatus.COMPLETED;
            }
            catch (OperationCanceledException)
            {
                file.Status = DownloadFileStatus.CANCELED;
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, $"url:{url} {e.Message}");
                file.Status = DownloadFileStatus.FAILED;
            }
            Logger.Info(TAG, $"url:{url} status:{file.Status}");
            file.OnEnded();
        }

        private class DownloadFile : IDownloadFile
        {
            private readonly CancellationTokenSource _cts = new CancellationTokenSource();

            public DownloadFile(string url, string destinationPath)
            {
                Url = url;
                DestinationPath = destinationPath;
            }

            public string Url { get; }
            public string DestinationPath { get; set; }
            public TimeSpan Delay { get; set; }
            public DownloadFileStatus Status { get; set; } = DownloadFileStatus.INITIALIZED;
            public CancellationToken Token => _cts.Token;

            public event Action DownloadEnded;

            public void Cancel()
            {
                _cts.Cancel();
            }

            public void OnEnded()
            {
                DownloadEnded?.Invoke();
            }

            public override string ToString()
            {
                return $"{Url} -> {DestinationPath} ({Status})";
            }
        }
    }
}
