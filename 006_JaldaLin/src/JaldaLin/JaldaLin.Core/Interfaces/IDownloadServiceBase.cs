/*
 * Manages a download queue: start, abort one or all, pause, and remap restored files.
 * CollectionChanged uses the standard collection-change event.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace JaldaLin
{
    public interface IDownloadServiceBase
    {
        IEnumerable<IDownloadFile> Queue { get; }

        event NotifyCollectionChangedEventHandler CollectionChanged;

		void UpdateRestoredFiles(IDictionary<string, string> map);

        void Abort(IDownloadFile file);

        void AbortAll();

        void Start(IDownloadFile file);
        
		bool Paused { get; set; }
	}
}
