/*
 * A list of download items built from index.txt content. Items whose firmware is already in the
 * repository are marked Downloaded when the list is built, and the rest stay pending to be handed
 * out one at a time.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace JaldaLin
{
    public class DownloadsQueue : List<DownloadItem>
    {
        /// <summary>
        /// The optional prefix goes into GetUrl, which is how the custom firmware index passes its
        /// code.
        /// </summary>
        public static DownloadsQueue FromIndexFileContent(FirmwareType type, string content, string prefix = null)
        {
            var downloadsQueue = new DownloadsQueue();

            var firmwareSources = IndexTxtParser.Parse(content, type);
            var items = firmwareSources.Select(source => new DownloadItem(source)).ToList();
            foreach (var item in items)
            {
                // Firmwares already present are marked Downloaded, so they are not fetched again
                // but stay listed, which lets DeleteFirmwaresAreNotQueue keep their files.
                if (ProductRepository.FirmwareExists(item.Source))
                {
                    item.State = DownloadItem.States.Downloaded;
                }
                item.Url = DownloadHelper.GetUrl(item.Source.Type, item.Source.Value, prefix);
                item.DestinationPath = DownloadHelper.GetDestinationPath(item.Source);

                downloadsQueue.Add(item);
            }
            return downloadsQueue;
        }

        public IEnumerable<DownloadItem> TakeItemsToDownload()
        {
            var count = !SystemInfo.Current.IsForeground && SystemInfo.Current.IsIOS ? 1 : int.MaxValue;
			count = 1;
            // Returns at most one pending item, in list order, as a new list.
            return this.Where(x => x.State == DownloadItem.States.None).Take(count).ToList();
        }

        /// <summary>
        /// Compares by exact URL and returns the first match. It returns null when nothing matches.
        /// </summary>
        public DownloadItem GetItemByUrl(string url)
        {
            var item = this.FirstOrDefault(x => url.Equals(x.Url));
            if (item == null)
            {
                Debugger.Break();
            }
            return item;
        }
    }
}
