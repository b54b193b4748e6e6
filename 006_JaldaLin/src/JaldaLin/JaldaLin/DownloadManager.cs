/*
 * Runs firmware update checks as a static state machine. Each state starts one download through
 * the platform IDownloadService, and that file's DownloadEnded callback moves to the next state
 * and runs it. A cycle fetches release notes, then handles Current, Last and, when a custom code
 * is set, Custom: it fetches index.txt, parses it into a DownloadsQueue and downloads the queued
 * items one at a time. CheckForUpdatesHandler begins a user-visible pass with StartOnce, which
 * ends in DownloadManagerFinishedHandler. That handler calls Resume, and after Start has set
 * _started, reaching Finished loops back to release notes with a 120 second delay.
 */
namespace JaldaLin
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public static class DownloadManager
    {
        /// <summary>
        /// Modal popup shown during a user-started check; it is closed at the end of the pass or by
        /// its own Cancel action.
        /// </summary>
        private static SelmerelPopup _checkForUpdatesPopup;
        private const string TAG = "Downloads/DownloadManager";
        /// <summary>
        /// Snapshot of the firmware files taken when a check starts. DisplayDownloadedFirmwares
        /// lists only files that are not in it. It stays null until the first check.
        /// </summary>
        private static IEnumerable<ProductFirmware> _existingFirmwares;
        private static View _checkForUpdatesButton;
        private static readonly IDownloadService _service;
        private static bool _paused;
        private static States _state;
        /// <summary>
        /// Cache path of the index.txt being fetched; ParseIndexFile reads and deletes it. It is
        /// null when RunIndex skips the custom step.
        /// </summary>
        private static string _indexPath;
        /// <summary>
        /// Items parsed from the current type's index. It is null between types, which makes
        /// RunDownloading skip straight to the next state.
        /// </summary>
        private static DownloadsQueue _queue;
        /// <summary>
        /// Set when an index parse fails. While _started is set, MoveToNextState clears it and
        /// restarts the cycle; otherwise it lasts until Finished and is shown in an alert.
        /// </summary>
        public static string ErrorMessage;
        /// <summary>
        /// Marks the repeating mode entered by Start. StartOnce leaves it false, so that pass ends
        /// at Finished with the result alert.
        /// </summary>
        private static bool _started;
        /// <summary>
        /// Set by Abort so that end callbacks from downloads already running return early. OnStart
        /// clears it.
        /// </summary>
        private static bool _aborted;

        private static void DownloadManagerFinishedHandler(string error)
        {
            Logger.Info(TAG, $"error:{error}");
            // Marshalled to the main thread because the steps close the popup and touch views and
            // pages.
            Device.BeginInvokeOnMainThread(Finishing);

            async void Finishing()
            {
                _checkForUpdatesPopup?.Close();
                DeviceDisplay.KeepScreenOn = false;
                await DisplayDownloadedFirmwares();
                _checkForUpdatesButton.IsEnabled = true;
                if (!string.IsNullOrEmpty(error))
                {
                    await App.CurrentPage.DisplayAlert(error);
                }

                // Resume calls Start, which sets _started, so after the result alert checks
                // continue in repeating mode.
                Resume();
            }
        }

        /// <summary>
        /// A firmware counts as new only if no snapshot entry has the same product id, hardware
        /// revision and version. Example: the snapshot has product 5 rev 2 version 1.0 and disk has
        /// 1.0 and 1.1, so only 1.1 is listed. The title stays empty when nothing is new.
        /// </summary>
        private static Task DisplayDownloadedFirmwares()
        {
            Logger.Info(TAG);
            string text = string.Empty;
            string title = string.Empty;
            IEnumerable<ProductFirmware> firmwares = ProductRepository.GetAllFileFirmwares();
            DumpExistingFirmwares();
            DumpFirmwares(firmwares, "all files");
            // With no snapshot yet, every firmware file on disk is listed.
            if (_existingFirmwares != null)
            {
                firmwares = firmwares.Where(x => !_existingFirmwares.Any(f =>
                         f.Product.Id == x.Product.Id
                      && f.Product.HwRev == x.Product.HwRev
                      && f.Version.Equals(x.Version)));
            }

            if (firmwares.Any())
            {
                IEnumerable<string> enumerable = firmwares.Select(firmware => $"{firmware.Product.Name} - {firmware.Version}");
                text = string.Join(Environment.NewLine, enumerable);
                title = "Downloaded Firmwares";
            }
            else
            {
                text = "No Updates found.";
            }

            Logger.Info(TAG, $"\n>>>>>>>>>>\n{text}\n<<<<<<<<<<");
            return App.CurrentPage.DisplayAlert(title, text, "OK");
        }

        private static void DumpExistingFirmwares()
        {
            DumpFirmwares(_existingFirmwares, "existing");
        }

        private static void DumpFirmwares(IEnumerable<ProductFirmware> firmwares, string name)
        {
            Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>");
            Logger.Info(TAG, $"name:{name}");
            if (firmwares != null)
            {
                foreach (var firmware in firmwares)
                {
                    Logger.Info(TAG, $"firmware:{firmware.DebugDescription()}");
                }
            }

            Logger.Info(TAG, $"name:{name}");
            Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<");
        }

        /// <summary>
        /// Handler for the check button. It can first ask for a custom code, and cancelling that
        /// entry stops here. It then needs internet, snapshots existing firmware, disables the
        /// button and shows a cancelable popup. Finally it aborts any running cycle, waits two
        /// seconds and starts a single pass.
        /// </summary>
        public static async Task CheckForUpdatesHandler(View button, bool withCustomCode)
        {
            Logger.Info(TAG, $"withCustomCode:{withCustomCode}");
            _checkForUpdatesButton = button;
            if (withCustomCode)
            {
                var result = await CustomCodeEntryHandler();
                if (!result)
                {
                    return;
                }
            }

            if (!ConnectivityHelper.CheckInternetConnection())
            {
                await App.CurrentPage.DisplayAlert("No internet connection.");
                return;
            }

            // ToList fixes the snapshot at this moment, so the later comparison sees the files as
            // they were before any downloads, even if the returned sequence is lazy.
            _existingFirmwares = ProductRepository.GetAllFileFirmwares().ToList();
            DumpExistingFirmwares();
            _checkForUpdatesButton.IsEnabled = false;
            _checkForUpdatesPopup = new ActionsPopup
            {
                IsModal = true,
                Title = "Checking...",
                Canceled = async () =>
                {
                    DeviceDisplay.KeepScreenOn = false;
                    _checkForUpdatesPopup.Close();
                    AbortAndPause();
                    await Task.Delay(2000);
                    Resume();
                    _checkForUpdatesButton.IsEnabled = true;
                }
            };
            DeviceDisplay.KeepScreenOn = true;
            _checkForUpdatesPopup?.Show(App.CurrentPage);
            // Any cycle already running, including repeating mode, is aborted and the service
            // paused before the new pass, with a two-second wait between the abort and StartOnce.
            AbortAndPause();
            await Task.Delay(2000);
            StartOnce();
        }

        /// <summary>
        /// Edits the stored custom code within 0 to 999999; only an OK result saves it and returns
        /// true. Saving 0 makes GetUrl return null for Custom, so the custom step is skipped.
        /// </summary>
        private static async Task<bool> CustomCodeEntryHandler()
        {
            int customCode = SelmerelPref.CustomFirmwareCode;
            var popup = new IntegerValueEntryPopup(customCode, 0, 999999)
            {
                Message = "Custom download code"
            };

            var result = await popup.Show(App.CurrentPage);
            if (result != PopupResult.OK)
            {
                return false;
            }

            customCode = popup.Result;
            SelmerelPref.CustomFirmwareCode = customCode;
            return true;
        }

        /// <summary>
        /// Pauses the service and aborts all its downloads; through Abort, state returns to Idle
        /// and _started is cleared.
        /// </summary>
        public static void AbortAndPause()
        {
            _paused = true;
            _service.Paused = true;
            Abort();
        }

        public static void Resume()
        {
            _paused = false;
            _service.Paused = false;
            Start();
        }

        /// <summary>
        /// Creates the three local firmware folders before any member runs, because DownloadHelper
        /// lists and writes into them, and resolves the platform service.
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
        /// Gives the service a map from each queued item's URL to its local .DOWNLOADED path.
        /// </summary>
        private static void UpdateRestoredFiles()
        {
            var dictionary = new Dictionary<string, string>();
            foreach (var item in _queue)
            {
                string url = DownloadHelper.GetUrl(item.Source.Type, item.Source.Value);
                string path = DownloadHelper.GetDestinationPath(item.Source);
                // A second item with the same URL is skipped, because Dictionary.Add throws on a
                // duplicate key.
                if (dictionary.ContainsKey(url))
                {
                    Debugger.Break();
                    continue;
                }

                dictionary.Add(url, path);
            }

            _service.UpdateRestoredFiles(dictionary);
        }

        /// <summary>
        /// Starts a single pass without setting _started, so reaching Finished calls
        /// DownloadManagerFinishedHandler. It is ignored while repeating mode is on.
        /// </summary>
        public static void StartOnce()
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
        /// Enters repeating mode; a call made while already started does nothing.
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

        private static void OnStart()
        {
            bool idleOrFinished = _state != States.Idle || _state != States.Finished;
            Logger.Info(TAG, $"_state:{_state} idleOrFinished:{idleOrFinished}");
            if (!idleOrFinished)
            {
                Debugger.Break();
                return;
            }

            // Clears all per-cycle state, starts the service listener, then moves Idle to
            // ReleaseNotes and runs it.
            ErrorMessage = null;
            _aborted = false;
            _indexPath = null;
            _state = States.Idle;
            _queue = null;
            _service.StartDownloadsListener();
            MoveToNextState();
            RunState();
        }

        /// <summary>
        /// Sets state to Idle and cancels every service download; the _aborted flag makes their end
        /// callbacks return early.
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
        /// Computes the next state from _state. Two overrides apply first: an error in repeating
        /// mode rewinds the cycle, and _aborted forces Idle. Example with custom code 0: Idle,
        /// ReleaseNotes, IndexCurrent, DownloadingCurrent, IndexLast, DownloadingLast, Finished.
        /// </summary>
        private static void MoveToNextState()
        {
            Logger.Info(TAG, $"_state:{_state}, _started:{_started}, _aborted:{_aborted}, ErrorMessage:{ErrorMessage}");
            if (!string.IsNullOrEmpty(ErrorMessage) && _started)
            {
                ErrorMessage = null;
                // Because this sets Idle before the chain below, the same call then moves on to
                // ReleaseNotes and restarts the cycle.
                _state = States.Idle;
            }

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
                // With no custom code, the custom index and its downloads are skipped.
                _state = SelmerelPref.CustomFirmwareCode == 0 ? States.Finished : States.IndexCustom;
            }
            else if (_state == States.IndexCustom)
            {
                _state = States.DownloadingCustom;
            }
            else if (_state == States.DownloadingCustom)
            {
                _state = States.Finished;
            }
            else if (_state == States.Finished)
            {
                // Finished wraps round to ReleaseNotes, which only repeating mode reaches.
                _state = States.ReleaseNotes;
            }

            Logger.Info(TAG, $"_state(result):{_state}");
        }

        /// <summary>
        /// Performs the action for the current state. Download states start one file and return,
        /// and the cycle goes on from FileDownloadEndedHandler. In the Idle or aborted state
        /// nothing runs.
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
                RunReleaseNotes();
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
            else if (_state == States.Finished && _started)
            {
                MoveToNextState();
                RunState();
            }
            else if (_state == States.Finished)
            {
                DownloadManagerFinishedHandler(ErrorMessage);
            }
        }

        private static void RunReleaseNotes()
        {
            Logger.Info(TAG);
            var url = DownloadHelper.GetUrl(FirmwareType.Current, "release_notes.html");
            var file = SelmerelFileTools.FirmwaresCurrentReleaseNotesFile;
            StartFile(CreateDownloadFile(url, file));
        }

        /// <summary>
        /// Downloads the type's index.txt into a new GUID-named file in the cache folder and
        /// returns that path for ParseIndexFile.
        /// </summary>
        private static string RunIndex(FirmwareType type)
        {
            var url = DownloadHelper.GetUrl(type, "index.txt");
            // With no custom code GetUrl returns null. Two moves go from IndexCustom to
            // DownloadingCustom and then to Finished, skipping the custom step, and the null
            // result clears _indexPath.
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

            string path = Path.Combine(FileSystem.CacheDirectory, Guid.NewGuid().ToString());
            StartFile(CreateDownloadFile(url, path));
            return path;
        }

        /// <summary>
        /// Reads and deletes the cached index, then builds the queue for that type. On any failure
        /// _queue is not assigned and the message goes into ErrorMessage.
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
        /// Starts at most one queued item per call, because the loop breaks after the first. Each
        /// finished file comes back here through FileDownloadEndedHandler until TakeItemsToDownload
        /// returns nothing. Then files of this type that are missing from the index are deleted,
        /// the repository is reloaded and the next state runs.
        /// </summary>
        private static void RunDownloading(FirmwareType type)
        {
            Logger.Info(TAG, $"type:{type}");
            if (_queue == null)
            {
                Logger.Warn(TAG, "_queue is null");
                MoveToNextState();
                RunState();
                return;
            }

            DumpQueue();
            // countTodo is only logged, next to the number of items taken.
            int countTodo = _queue.Count(x => x.State == DownloadItem.States.None);
            var toDownload = _queue.TakeItemsToDownload();
            int count = toDownload.Count();
            Logger.Info(TAG, $"count:{count} countTodo:{countTodo}");
            if (!toDownload.Any())
            {
                Logger.Info(TAG, "finishing");
                DeleteFirmwaresAreNotQueue(type);
                ProductRepository.Init();
                MoveToNextState();
                RunState();
                // Cleared once the next step has been started; the next index parse assigns a new
                // queue.
                _queue = null;
                return;
            }

            foreach (var item in toDownload)
            {
                StartFile(CreateDownloadFile(item.Url, item.DestinationPath));
                break;
            }
        }

        /// <summary>
        /// Refuses a URL the service already holds in an entry that is not canceled or failed, and
        /// returns null. StartFile then starts nothing and attaches no end handler for this step.
        /// </summary>
        private static IDownloadFile CreateDownloadFile(string url, string destinationPath)
        {
            bool fileExists = _service.Queue
                .Any(
                     x =>
                         x.Url == url
                         && x.Status != DownloadFileStatus.CANCELED
                         && x.Status != DownloadFileStatus.FAILED);
            Logger.Info(TAG, $"url:{url} destinationPath:{destinationPath} fileExists:{fileExists}");
            if (fileExists)
            {
                Debugger.Break();
                Logger.Error(TAG, url + " already exists in queue");
                return null;
            }

            return _service.CreateDownloadFile(url, destinationPath);
        }

        /// <summary>
        /// Deletes each firmware file of the given type whose product id, hardware revision and
        /// version match no queue item, so the local folder follows the index. It needs a non-null
        /// _queue, which RunDownloading ensures before calling it.
        /// </summary>
        private static void DeleteFirmwaresAreNotQueue(FirmwareType firmwareType)
        {
            Logger.Info(TAG, $"firmwareType:{firmwareType}");
            IEnumerable<ProductFirmware> firmwares = ProductRepository.GetAllFileFirmwares();
            firmwares = firmwares.Where(firmware => firmware.Type.Equals(firmwareType));
            DumpQueue();
            DumpFirmwares(firmwares, "files");
            foreach (ProductFirmware firmware in firmwares)
            {
                if (!_queue.Any(item => item.Source.ProdId.Equals(firmware.Product.Id) && item.Source.HwRev.Equals(firmware.Product.HwRev) && item.Source.Version.Equals(firmware.Version)))
                {
                    if (!File.Exists(firmware.Value))
                    {
                        Debugger.Break();
                    }

                    Logger.Warn(TAG, $"DELETED {firmware.Type} {Path.GetFileName(firmware.Value)} that is not in the index");
                    File.Delete(firmware.Value);
                }
            }
        }

        /// <summary>
        /// Deletes every known firmware file that still exists, then reloads the repository so it
        /// no longer lists them.
        /// </summary>
        public static void DeleteAllFileFirmwares()
        {
            Logger.Info(TAG);
            IEnumerable<ProductFirmware> allFileFirmwares = ProductRepository.GetAllFileFirmwares();
            foreach (ProductFirmware item in allFileFirmwares)
            {
                if (File.Exists(item.Value))
                {
                    File.Delete(item.Value);
                }
            }

            ProductRepository.Init();
        }

        private static void StartFile(IDownloadFile file)
        {
            if (file == null)
            {
                Logger.Warn(TAG, "file is null");
                return;
            }

            Logger.Info(TAG, $"_state:{_state} file:{file}");

            // The delay is 4 seconds on iOS while the app is in the background, and 0 otherwise.
            int delaySeconds = App.Current.State == AppState.Background && Device.RuntimePlatform == "iOS" ? 4 : 0;
            if (_state == States.ReleaseNotes && _started)
            {
                // Release notes in repeating mode wait 120 seconds, which spaces out the repeated
                // cycles.
                delaySeconds = 120;
            }

            file.Delay = TimeSpan.FromSeconds(delaySeconds);
            // The lambda captures this file, so the handler knows which URL ended.
            file.DownloadEnded += () => FileDownloadEndedHandler(file);
            _service.Start(file);
        }

        /// <summary>
        /// Moves the machine forward when a file ends. In download states the queue item is marked
        /// Downloaded or Failed. A failure there runs RunDownloading again for the next item, while
        /// a failure in any other state skips to the next state. A completed index is parsed before
        /// moving on.
        /// </summary>
        private static void FileDownloadEndedHandler(IDownloadFile file)
        {
            if (_aborted)
            {
                Logger.Info(TAG, "aborted");
                return;
            }

            bool completed = file.Status == DownloadFileStatus.COMPLETED;
            bool downloading = IsDownloadingState();
            Logger.Info(TAG, $"_state:{_state}, file.Status:{file.Status}, downloading:{downloading}, file.Url:{file.Url}");
            if (downloading)
            {
                _queue.GetItemByUrl(file.Url).State = completed ? DownloadItem.States.Downloaded : DownloadItem.States.Failed;
            }

            if (!completed)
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

                // A completed firmware is imported; FinalizeDownload scans all three type folders,
                // not just the current one. RunState then stays in the same download state for the
                // next item.
                DownloadHelper.FinalizeDownload();
                ProductRepository.Init();
                RunState();
            }
        }

        private static bool IsDownloadingState()
        {
            return _state == States.DownloadingCurrent || _state == States.DownloadingLast || _state == States.DownloadingCustom;
        }

        private static void DumpQueue()
        {
            Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>");
            if (_queue != null)
            {
                foreach (var item in _queue)
                {
                    Logger.Info(TAG, $"item:{item.DebugDescription()}");
                }
            }

            Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<");
        }

        /// <summary>
        /// Listed in cycle order. Idle is the resting state, set on start and on abort.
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
    }
}
