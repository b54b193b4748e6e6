/*
 * Runs the background firmware download cycle as a static state machine. Start resets the shared
 * fields and enters ReleaseNotes. RunState starts the one file the current state needs, and that
 * file's DownloadEnded event calls FileDownloadEndedHandler, which records the result, advances
 * with MoveToNextState and runs the next state. The cycle goes release notes, current index,
 * current firmwares one at a time, last index, last firmwares, then Finished, and it loops back to
 * ReleaseNotes while _started stays set. Abort and AbortAndPause stop the cycle and Resume
 * restarts it; CheckForUpdatesHandler pauses it around a foreground download and then shows what
 * that download brought.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class DownloadManager
    {
        private const string TAG = "Downloads/DownloadManager";

        /// <summary>
        /// Platform download service from DependencyService. It runs the transfers, keeps its own
        /// queue of files (checked in CreateDownloadFile) and carries the Paused flag.
        /// </summary>
        private static readonly IDownloadService _service;

        /// <summary>
        /// Current step of the cycle. It is changed by MoveToNextState, Abort, OnStart and the
        /// static constructor.
        /// </summary>
        private static States _state;
        /// <summary>
        /// Cache path of the index file being downloaded. RunIndex sets it, and ParseIndexFile
        /// reads and deletes the file.
        /// </summary>
        private static string _indexPath;
        /// <summary>
        /// Items parsed from the latest index. It is null before the first index is parsed and
        /// after a downloading phase has run out of items.
        /// </summary>
        private static DownloadsQueue _queue;
        /// <summary>
        /// Set by ParseIndexFile on failure. While _started is set, MoveToNextState clears it and
        /// restarts the cycle; otherwise it reaches DownloadManagerFinishedHandler.
        /// </summary>
        public static string ErrorMessage = null;
        /// <summary>
        /// Set by Start and cleared by Abort. While it is set, Start does nothing, Finished loops
        /// back to ReleaseNotes, and the release-notes download waits 120 s.
        /// </summary>
        private static bool _started;
        /// <summary>
        /// Set by Abort and cleared by OnStart. While it is set, end events are ignored, RunState
        /// returns at once and MoveToNextState yields Idle.
        /// </summary>
        private static bool _aborted;

        /// <summary>
        /// The transitions come from MoveToNextState, not from the declaration order.
        /// </summary>
        private enum States
        {
            Idle,
            ReleaseNotes,
            IndexCurrent,
            DownloadingCurrent,
            IndexLast,
            DownloadingLast,
            IndexCustom,
            DownloadingCustom,
            Finished,
        }

        /// <summary>
        /// Reached from RunState when Finished comes with _started clear. On the main thread it
        /// lets the screen turn off, re-runs ProductRepositoryHelper.Init and shows any error.
        /// Resume then sets _started and starts a new cycle, unless Start has already run.
        /// </summary>
        private static void DownloadManagerFinishedHandler(string error)
        {
            Logger.Info(TAG, "error:" + error);
            Device.BeginInvokeOnMainThread(async () =>
            {
                Xamarin.Essentials.DeviceDisplay.KeepScreenOn = false;
                ProductRepositoryHelper.Init();
                if (!string.IsNullOrEmpty(error))
                {
                    await SelmerelNavigation.Current.DisplayAlert(error);
                }
                Resume();
            });
        }

        /// <summary>
        /// The downloaded list holds every firmware file on disk after the download. Passing
        /// existing narrows it to the new entries; passing null shows all of them.
        /// </summary>
        public static async Task DisplayDownloadedFirmwares(List<ProductFirmware> existing, List<ProductFirmware> downloaded)
        {
            Logger.Info(TAG);
            DumpExistingFirmwares(existing);
            DumpFirmwares(downloaded, "all files");

            // An entry is dropped when some existing firmware has an equal product key and
            // version. For example, with existing AX3 5.8.9 and downloaded AX3 5.8.9 and AX3
            // 5.9.0, only AX3 5.9.0 remains.
            if (existing != null)
            {
                downloaded = downloaded
                    .Where(x => !existing
                    .Any(f => f.Product.Key.Equals(x.Product.Key) && f.Version.Equals(x.Version)))
                    .ToList();
            }

            // One "name - version" line per firmware goes into a popup; an empty result gets an
            // alert instead.
            if (downloaded.Any())
            {
                var firmwares = downloaded
                   .Select(firmware => $"{firmware.Product.Name} - {firmware.Version}");
                var downloadedList = string.Join(Environment.NewLine, firmwares);
                var popup = new MessagePopup
                {
                    Title = "Downloaded Firmwares",
                    Message = downloadedList,
                };
                await SelmerelNavigation.Current.ShowPopup(popup);
            }
            else
            {
                await SelmerelNavigation.Current.DisplayAlert("No Updates found.");
            }
        }

        private static void DumpExistingFirmwares(IEnumerable<ProductFirmware> existing)
        {
            DumpFirmwares(existing, "existing");
        }

        /// <summary>
        /// Logs each firmware between marker lines. A null list logs only the header and footer.
        /// </summary>
        private static void DumpFirmwares(IEnumerable<ProductFirmware> firmwares, string name)
        {
            Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
            Logger.Info(TAG, "name:" + name);
            if (firmwares != null)
            {
                foreach (var firmware in firmwares)
                {
                    Logger.Info(TAG, "firmware:" + firmware.DebugDescription());
                }
            }
            Logger.Info(TAG, "name:" + name);
            Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
        }

        // the check-for-updates button of the lights update page: a foreground download, then the firmwares it
        // brought (only the new ones if newVersion)
        public static async Task CheckForUpdatesHandler(View button, bool newVersion = false)
        {
            Logger.Info(TAG, $"newVersion:{newVersion}");
            // Without a connection it returns before the button or the background cycle is
            // touched.
            if (!ConnectivityHelper.CheckInternetConnection())
            {
                await SelmerelNavigation.Current.DisplayAlert("No internet connection.");
                return;
            }
            button.IsEnabled = false;
            // Pauses the service and stops the background cycle before the foreground download.
            // The finally restores both and re-enables the button, even when the download throws.
            AbortAndPause();
            try
            {
                // The snapshot is taken before the download, so that afterwards only the firmwares
                // added by this run can be picked out.
                var existing = ProductRepository.GetAllFileFirmwares().ToList();
                var downloaded = await ForegroundDownloader.Download(new Progress<DownloadProgressArgs>(), System.Threading.CancellationToken.None);
                await DisplayDownloadedFirmwares(newVersion ? existing : null, downloaded);
            }
            finally
            {
                Resume();
                button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Resume undoes both steps: it clears Paused and calls Start.
        /// </summary>
        public static void AbortAndPause()
        {
            _service.Paused = true;
            Abort();
        }

        public static void Resume()
        {
            _service.Paused = false;
            Start();
        }

        /// <summary>
        /// CreateDirectory does nothing when a directory already exists, so the three firmware
        /// folders are ensured before any download writes into them.
        /// </summary>
        static DownloadManager()
        {
            Directory.CreateDirectory(SelmerelFileTools.FirmwaresLastDirectory);
            Directory.CreateDirectory(SelmerelFileTools.FirmwaresCurrentDirectory);
            Directory.CreateDirectory(SelmerelFileTools.FirmwaresCustomDirectory);

            _service = DependencyService.Get<IDownloadService>();

            _state = States.Idle;
        }

        /// <summary>
        /// Builds a URL-to-destination map from _queue for the service. When two items share a URL,
        /// the first one is kept and the later one is skipped.
        /// </summary>
        private static void UpdateRestoredFiles()
        {
            var files = new Dictionary<string, string>();
            foreach (var item in _queue)
            {
                var url = DownloadHelper.GetUrl(item.Source.Type, item.Source.Value);
                var destinationPath = DownloadHelper.GetDestinationPath(item.Source);
                if (files.ContainsKey(url))
                {
                    Debugger.Break();
                    continue;
                }
                files.Add(url, destinationPath);
            }
            _service.UpdateRestoredFiles(files);
        }

        /// <summary>
        /// Unlike Start, it does not set _started, so a cycle begun here stops at Finished and
        /// calls DownloadManagerFinishedHandler.
        /// </summary>
        private static void StartOnce()
        {
            Logger.Info(TAG);
            if (_started)
            {
                Debugger.Break();
                return;
            }
            OnStart();
        }

        /// <summary>
        /// Repeated calls while a cycle runs are ignored; only Abort clears _started.
        /// </summary>
        public static void Start()
        {
            Logger.Info(TAG, $"_started:{_started}");
            if (_started)
            {
                return;
            }
            _started = true;
            OnStart();
        }

        /// <summary>
        /// Async void, so Start returns at the permission await and the rest runs as a
        /// continuation. The permission result is only logged and does not stop the cycle.
        /// </summary>
        private static async void OnStart()
        {
            var idleOrFinished = _state != States.Idle || _state != States.Finished;
            Logger.Info(TAG, $"_state:{_state} idleOrFinished:{idleOrFinished}");
            if (!idleOrFinished)
            {
                Debugger.Break();
                return;
            }

            // Clears everything left from an earlier or aborted cycle before the first transition.
            ErrorMessage = null;
            _aborted = false;
            _indexPath = null;
            _state = States.Idle;
            _queue = null;

            var storagePermission = await PermissionChecker.CheckStoragePermission();
            Logger.Info(TAG, $"storagePermission:{storagePermission}");
            _service.StartDownloadsListener();

            // From Idle this moves to ReleaseNotes, and RunState starts the release-notes file.
            MoveToNextState();
            RunState();
        }

        /// <summary>
        /// Sets _aborted before AbortAll, so end events raised for the cancelled files are ignored
        /// by FileDownloadEndedHandler.
        /// </summary>
        public static void Abort()
        {
            Logger.Info(TAG);
            _aborted = true;
            _started = false;
            _state = States.Idle;
            _service.AbortAll();
        }

        /// <summary>
        /// Computes the next step from _state. For example, if ParseIndexFile failed in
        /// IndexCurrent while _started is set, the error is cleared and the state drops to Idle,
        /// then the Idle branch gives ReleaseNotes, so the cycle restarts.
        /// </summary>
        private static void MoveToNextState()
        {
            Logger.Info(TAG, $"_state:{_state}, _started:{_started}, _aborted:{_aborted}, ErrorMessage:{ErrorMessage}");
            if (!string.IsNullOrEmpty(ErrorMessage) && _started)
            {
                ErrorMessage = null;
                _state = States.Idle;
            }
            // An abort overrides every transition and parks the machine in Idle.
            if (_aborted)
            {
                _state = States.Idle;
            }
            else if (_state == States.Idle)
            {
                _state = States.ReleaseNotes;
            }
            else if (_state == States.ReleaseNotes)
            {
                _state = States.IndexCurrent;
            }
            else if (_state == States.IndexCurrent)
            {
                _state = States.DownloadingCurrent;
            }
            else if (_state == States.DownloadingCurrent)
            {
                _state = States.IndexLast;
            }
            else if (_state == States.IndexLast)
            {
                _state = States.DownloadingLast;
            }
            else if (_state == States.DownloadingLast)
            {
                _state = States.Finished;
            }
            else if (_state == States.DownloadingCustom)
            {
                _state = States.Finished;
            }
            else if (_state == States.Finished)
            {
                _state = States.ReleaseNotes;
            }
            Logger.Info(TAG, $"_state(result):{_state}");
        }

        /// <summary>
        /// Starts the work for the current state; the next call comes from FileDownloadEndedHandler
        /// when that file ends. Idle and aborted states do nothing.
        /// </summary>
        private static void RunState()
        {
            Logger.Info(TAG, $"_state:{_state}, _aborted:{_aborted}, _started:{_started}, ErrorMessage:{ErrorMessage}");
            if (_aborted)
            {
                Debugger.Break();
                return;
            }
            if (_state == States.Idle)
            {
                Debugger.Break();
                return;
            }
            if (_state == States.ReleaseNotes)
            {
                StartFile(CreateDownloadFile(DownloadHelper.GetReleaseNotesXmlUrl("release_notes.xml"), SelmerelFileTools.DownloadedReleaseNotesXml));
            }
            else if (_state == States.IndexCurrent)
            {
                _indexPath = RunIndex(FirmwareType.Current);
            }
            else if (_state == States.DownloadingCurrent)
            {
                RunDownloading(FirmwareType.Current);
            }
            else if (_state == States.IndexLast)
            {
                _indexPath = RunIndex(FirmwareType.Last);
            }
            else if (_state == States.DownloadingLast)
            {
                RunDownloading(FirmwareType.Last);
            }
            else if (_state == States.IndexCustom)
            {
                _indexPath = RunIndex(FirmwareType.Custom);
            }
            else if (_state == States.DownloadingCustom)
            {
                RunDownloading(FirmwareType.Custom);
            }
            else if (_state == States.Finished)
            {
                if (_started)
                {
                    MoveToNextState();
                    RunState();
                }
                else
                {
                    DownloadManagerFinishedHandler(ErrorMessage);
                }
            }
        }


        /// <summary>
        /// Starts the index.txt download for the given type into a new cache file and returns its
        /// path for _indexPath.
        /// </summary>
        private static string RunIndex(FirmwareType type)
        {
            var url = DownloadHelper.GetUrl(type, "index.txt");
            // For the custom index without a URL, no file is started. The state is advanced twice
            // and run directly, and null is returned as the index path.
            if (_state == States.IndexCustom && string.IsNullOrEmpty(url))
            {
                MoveToNextState();
                MoveToNextState();
                RunState();
                return null;
            }
            if (string.IsNullOrEmpty(url))
            {
                Debugger.Break();
            }
            var path = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, Guid.NewGuid().ToString());
            var file = CreateDownloadFile(url, path);
            StartFile(file);
            return path;
        }

        /// <summary>
        /// Reads and deletes the downloaded index, then replaces _queue with its items. Any failure
        /// is stored in ErrorMessage and leaves _queue as it was.
        /// </summary>
        private static void ParseIndexFile(FirmwareType type)
        {
            try
            {
                var content = File.ReadAllText(_indexPath);
                File.Delete(_indexPath);
                _queue = DownloadsQueue.FromIndexFileContent(type, content);
                DumpQueue();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                Logger.Error(TAG, ex);
            }
        }

        /// <summary>
        /// Handles one downloading step. Each call starts at most one pending item, and
        /// FileDownloadEndedHandler calls RunState again for the next one.
        /// </summary>
        private static void RunDownloading(FirmwareType type)
        {
            Logger.Info(TAG, $"type:{type}");
            // With no queue, for example after a failed index download, the phase is skipped.
            if (_queue == null)
            {
                Logger.Warn(TAG, "_queue is null");
                MoveToNextState();
                RunState();
                return;
            }
            DumpQueue();
            // countTodo and count are only logged.
            var countTodo = _queue.Count(x => x.State == DownloadItem.States.None);
            var itemsToDownload = _queue.TakeItemsToDownload().ToList();
            var count = itemsToDownload.Count();
            Logger.Info(TAG, $"count:{count} countTodo:{countTodo}");

            // No pending items remain, so the phase ends. Files of this type that are not listed
            // in the index are removed, the repository is reloaded, and the next state is started.
            if (!itemsToDownload.Any())
            {
                Logger.Info(TAG, "finishing");
                DeleteFirmwaresAreNotQueue(type);
                ProductRepositoryHelper.Init();
                MoveToNextState();
                RunState();
                _queue = null;
                return;
            }
            foreach (var item in itemsToDownload)
            {
                // Returns after the first item, so only one firmware download is active at a time.
                var file = CreateDownloadFile(item.Url, item.DestinationPath);
                StartFile(file);
                return;
            }
        }

        /// <summary>
        /// Returns null when the service queue already holds this URL in a state other than
        /// canceled or failed. StartFile ignores a null file, so no end event follows for it.
        /// </summary>
        private static IDownloadFile CreateDownloadFile(string url, string destinationPath)
        {
            bool fileExists = _service.Queue.Any(x => x.Url == url 
                && x.Status != DownloadFileStatus.CANCELED
                && x.Status != DownloadFileStatus.FAILED);
            Logger.Info(TAG, $"url:{url} destinationPath:{destinationPath} fileExists:{fileExists}");
            if (fileExists)
            {
                Debugger.Break();
                Logger.Error(TAG, url + " already exists in queue");
                return null;
            }
            var file = _service.CreateDownloadFile(url, destinationPath);
            return file;
        }

        /// <summary>
        /// Deletes each firmware file of this type whose product key and version do not appear in
        /// _queue. Items already on disk are still in the queue, marked Downloaded, so they are
        /// kept.
        /// </summary>
        private static void DeleteFirmwaresAreNotQueue(FirmwareType firmwareType)
        {
            Logger.Info(TAG, $"firmwareType:{firmwareType}");
            var firmwares = ProductRepository.GetAllFileFirmwares()
                .Where(firmware => firmware.Type.Equals(firmwareType))
                .ToList();
            DumpQueue();
            DumpFirmwares(firmwares, "files");
            foreach (var firmware in firmwares)
            {
                var exists = _queue.Any(item => 
                    item.Source.Key.Equals(firmware.Product.Key) 
                    && item.Source.Version.Equals(firmware.Version));
                if (exists)
                {
                    continue;
                }
                if (!File.Exists(firmware.Value))
                {
                    Debugger.Break();
                }
                Logger.Warn(TAG, $"DELETED {firmware.Type} {Path.GetFileName(firmware.Value)} that is not in the index");
                File.Delete(firmware.Value);
            }
        }

        /// <summary>
        /// Deletes every firmware file that the repository lists and still exists, then reloads the
        /// repository.
        /// </summary>
        public static void DeleteAllFileFirmwares()
        {
            Logger.Info(TAG);
            var firmwares = ProductRepository.GetAllFileFirmwares();
            foreach (var firmware in firmwares)
            {
                if (File.Exists(firmware.Value))
                {
                    File.Delete(firmware.Value);
                }
            }
            ProductRepositoryHelper.Init();
        }

        /// <summary>
        /// Sets the start delay and hooks the end event, then hands the file to the service.
        /// </summary>
        private static void StartFile(IDownloadFile file)
        {
            if (file == null)
            {
                Logger.Warn(TAG, "file is null");
                return;
            }
            Logger.Info(TAG, $"_state:{_state} file:{file}");
            // The delay is 4 s in the background on iOS and 0 s otherwise. The release-notes file
            // waits 120 s instead whenever _started is set.
            var releaseNotesDelaySeconds = !SystemInfo.Current.IsForeground && SystemInfo.Current.IsIOS ? 4 : 0;
            if (_state == States.ReleaseNotes)
            {
                if (_started)
				{
                    releaseNotesDelaySeconds = 120;
                }
            }
            file.Delay = TimeSpan.FromSeconds(releaseNotesDelaySeconds);
            // The lambda captures this file, so the handler reads its final status and URL.
            file.DownloadEnded += () => FileDownloadEndedHandler(file);
            _service.Start(file);
        }

        /// <summary>
        /// Advances the state machine when a file ends. The order matters: the queue item is
        /// updated first, so RunState in a downloading state picks the next None item.
        /// </summary>
        private static void FileDownloadEndedHandler(IDownloadFile file)
        {
            if (_aborted)
            {
                Logger.Info(TAG, "aborted");
                return;
            }
            var success = file.Status == DownloadFileStatus.COMPLETED;
            var downloading = IsDownloadingState();
            Logger.Info(TAG, $"_state:{_state}, file.Status:{file.Status}, downloading:{downloading}, file.Url:{file.Url}");
            if (downloading)
            {
                // A failed item becomes Failed rather than None, so TakeItemsToDownload does not
                // pick it again in this phase.
                _queue.GetItemByUrl(file.Url).State = success ? DownloadItem.States.Downloaded : DownloadItem.States.Failed;
            }
            // On failure outside a downloading state, the step is skipped. An index that failed to
            // download leaves _queue untouched, and the following downloading state then finds no
            // queue.
            if (!success)
            {
                if (!downloading)
                {
                    MoveToNextState();
                }
                RunState();
                return;
            }
            if (_state == States.ReleaseNotes)
            {
                MoveToNextState();
                RunState();
            }
            else if (_state == States.IndexCurrent)
            {
                ParseIndexFile(FirmwareType.Current);
                MoveToNextState();
                RunState();
            }
            else if (_state == States.IndexLast)
            {
                ParseIndexFile(FirmwareType.Last);
                MoveToNextState();
                RunState();
            }
            else if (_state == States.IndexCustom)
            {
                ParseIndexFile(FirmwareType.Custom);
                MoveToNextState();
                RunState();
            }
            else
            {
                if (!downloading)
                {
                    Debugger.Break();
                }
                DownloadHelper.FinalizeDownload();
                ProductRepositoryHelper.Init();
                RunState();
            }
        }

        private static bool IsDownloadingState()
        {
            return _state == States.DownloadingCurrent 
                || _state == States.DownloadingLast 
                || _state == States.DownloadingCustom;
        }

        private static void DumpQueue()
        {
            Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
            if (_queue != null)
            {
                foreach (var item in _queue)
                {
                    Logger.Info(TAG, "item:" + item.DebugDescription());
                }
            }
            Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
        }
    }
}
