/*
 * Downloads everything in one awaited sequence: the release-notes XML and HTML, the current and
 * last indexes, the custom index when a custom code is set, and then every firmware those indexes
 * list as missing. It finalizes the download, reloads the product repository and returns every
 * firmware file now on disk. The files stream through DownloadFile, which reports progress and
 * turns failure or cancellation into a null result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    public static class ForegroundDownloader
    {
        private const string TAG = "Downloads/ForegroundDownloader";
		/// <summary>
		/// The indexes are merged into one queue before any firmware is fetched, so the progress
		/// total covers all types.
		/// </summary>
		public static async Task<List<ProductFirmware>> Download(Progress<DownloadProgressArgs> progress, CancellationToken token)
        {
            await DownloadReleaseNotesXml(progress, token);
            await DownloadReleaseNotesHtml(progress, token);
            
            var queue = new DownloadsQueue();
            var current = await DownloadIndex(FirmwareType.Current, progress, token);
            var last = await DownloadIndex(FirmwareType.Last, progress, token);
            // An index that failed or was cancelled returns null and adds nothing to the queue.
            if (current != null)
            {
                queue.AddRange(current);
            }
            if (last != null)
            {
                queue.AddRange(last);
            }

            // The custom index is fetched only when a custom code is set; the code goes into its
            // URL.
            var prefix = SelmerelPref.custom_firmware_code_string;
            if (!string.IsNullOrEmpty(prefix))
            {
                var customFirmwares = await DownloadIndex(FirmwareType.Custom, progress, token, prefix);
                if (customFirmwares != null)
                {
                    queue.AddRange(customFirmwares);
                }
            }

            await DownloadFirmwareFiles(queue, progress, token);

            DownloadHelper.FinalizeDownload();
            ProductRepositoryHelper.Init();

			// This returns the whole repository, not just this run's files; callers compare it
			// with an earlier snapshot.
			return ProductRepository.GetAllFileFirmwares().ToList();
        }

        private static async Task DownloadReleaseNotesXml(IProgress<DownloadProgressArgs> progress, CancellationToken token)
        {
            var name = SelmerelFileTools.DownloadedReleaseNotesXml;
            // The old file is deleted first, so a failed download leaves no stale release notes
            // behind.
            if (File.Exists(name))
            {
                File.Delete(name);
            }

            var url = DownloadHelper.GetReleaseNotesXmlUrl("release_notes.xml");
            var destination = SelmerelFileTools.DownloadedReleaseNotesXml;
            await DownloadFile(url, destination, progress, new DownloadProgressArgs(name), token);
        }

        private static async Task DownloadReleaseNotesHtml(IProgress<DownloadProgressArgs> progress, CancellationToken token)
        {
            var name = SelmerelFileTools.DownloadedReleaseNotesHtml;
            if (File.Exists(name))
            {
                File.Delete(name);
            }

            var url = DownloadHelper.GetReleaseNotesHtmlUrl("release_notes.html");
            var destination = SelmerelFileTools.DownloadedReleaseNotesHtml;
            await DownloadFile(url, destination, progress, new DownloadProgressArgs(name), token);
        }

        /// <summary>
        /// Downloads index.txt into a new cache file and parses it. It returns null on cancellation
        /// or when nothing was saved, and otherwise only the items not yet on disk.
        /// </summary>
        private static async Task<IEnumerable<DownloadItem>> DownloadIndex(FirmwareType type, 
            IProgress<DownloadProgressArgs> progress = null, CancellationToken token = default, string customCode = null)
        {
            Logger.Info(TAG, $"type:{type}");
            var indexFileName = "index.txt";

            var url = DownloadHelper.GetUrl(type, indexFileName, customCode);
            var path = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, System.Guid.NewGuid().ToString());
            var indexFilePath = await DownloadFile(url, path, progress, new DownloadProgressArgs(indexFileName), token);
            if (token.IsCancellationRequested)
            {
                return null;
            }
            return await ParseIndexFileContent(type, indexFilePath, customCode);
        }

        /// <summary>
        /// Downloads the queue items in order, sharing one progress object whose file total is the
        /// queue length.
        /// </summary>
        private static async Task DownloadFirmwareFiles(DownloadsQueue queue,
            IProgress<DownloadProgressArgs> progress, CancellationToken token)
        {
            if (queue == null || !queue.Any())
            {
                Logger.Warn(TAG, "download queue is null");
                return;
            }
            var progressArgs = new DownloadProgressArgs(null, 0, 0, queue.Count);
            progress.Report(progressArgs);
            foreach (var item in queue)
            {
                var product = ProductRepository.GetProduct(item.Source.Key.ProdId, item.Source.Key.HwRev);
                // Source and FileName describe the current item for the progress display.
                // FilesCompleteCount goes up in DownloadFile as each file finishes.
                progressArgs.Source = product.Name + " " + item.Source.Version.VersionStringUser;
                progressArgs.FileName = item.Source.Type.ToDirectory();
                await DownloadFile(item.Url, item.DestinationPath, progress, progressArgs, token);
                // On cancellation, the partly written file of the current item is deleted and the
                // remaining items are skipped.
                if (token.IsCancellationRequested)
                {
                    if (File.Exists(item.DestinationPath))
                    {
                        File.Delete(item.DestinationPath);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Streams one URL to destination and returns that path. It returns null when the URL is
        /// empty, the token is already cancelled, or any error or cancellation occurs.
        /// </summary>
        private static async Task<string> DownloadFile(string url, string destination, IProgress<DownloadProgressArgs> progress, DownloadProgressArgs progressArgs, CancellationToken token = default)
        {
            if (token.IsCancellationRequested || string.IsNullOrEmpty(url))
            {
                return null;
            }

            if (!url.StartsWith("http"))
            {
                url = url.Insert(0, "https://");
            }
            var receivedBytes = 0;
            var client = new WebClient();
            try
            {
                using var stream = await client.OpenReadTaskAsync(url);
                var buffer = new byte[4096];
                // A response without a Content-Length header makes int.Parse throw, which the
                // catch below turns into null.
                var totalBytes = int.Parse(client.ResponseHeaders[HttpResponseHeader.ContentLength]);
                while (true)
                {
                    var bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, token);
                    if (bytesRead == 0)
                    {
                        await Task.Yield();
                        break;
                    }

                    // The file is reopened for each 4096-byte chunk: the first chunk creates or
                    // truncates it and later chunks append.
                    var mode = receivedBytes == 0 ? FileMode.Create : FileMode.Append;
                    using (var fs = new FileStream(destination, mode, FileAccess.Write))
                    {
                        await fs.WriteAsync(buffer, 0, bytesRead, token);
                    }

                    receivedBytes += bytesRead;

                    if (progressArgs != null)
                    {
                        progressArgs.BytesReceived = receivedBytes;
                        progressArgs.TotalBytes = totalBytes;
                        progress?.Report(progressArgs);
                    }
                }
                // Counts the file as complete only when the stream ended without an error.
                if (progressArgs != null)
                {
                    progressArgs.FilesCompleteCount++;
                    progress?.Report(progressArgs);
                }
                return destination;
            }
            catch (System.OperationCanceledException)
            {
                Logger.Warn(TAG, "item download operation cancelled");
            }
            catch (System.Exception ex)
            {
                Logger.Error(TAG, ex);
            }
            return null;
        }

        /// <summary>
        /// Parses the index at path and deletes the file in the finally block, whether or not
        /// parsing worked. A null path from a failed download fails File.Exists, so the method
        /// returns null.
        /// </summary>
        private static async Task<IEnumerable<DownloadItem>> ParseIndexFileContent(FirmwareType type, string path, string prefix)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (var reader = File.OpenText(path))
                    {
                        var text = await reader.ReadToEndAsync();
                        var downloadsQueue = DownloadsQueue.FromIndexFileContent(type, text, prefix);
                        // Items already in the repository were marked Downloaded by
                        // FromIndexFileContent and are left out here.
                        return downloadsQueue.Where(item => item.State != DownloadItem.States.Downloaded);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error(TAG, ex);
            }
            finally
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            return null;
        }

    }
}
