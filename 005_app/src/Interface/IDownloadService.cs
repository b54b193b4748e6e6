/*
 * Contracts for a download queue and its files. The service creates files from a URL and a
 * destination path, starts them, and aborts one file or all of them. It can be paused and raises
 * CollectionChanged as its queue changes. Each file reports a DownloadFileStatus and raises
 * DownloadEnded.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace JaldaLin
{
    public interface IDownloadServiceBase
    {
        IEnumerable<IDownloadFile> Queue { get; }

        event NotifyCollectionChangedEventHandler CollectionChanged;
        /// <summary>
        /// Takes a string-to-string map; what its keys and values mean is left to the
        /// implementation.
        /// </summary>
        void UpdateRestoredFiles(IDictionary<string, string> map);
        void Abort(IDownloadFile file);
        void AbortAll();
        void Start(IDownloadFile file);

        bool Paused { get; set; }
    }

    public interface IDownloadFileBase
    {
        DownloadFileStatus Status { get; }

        /// <summary>
        /// The event carries no arguments, so handlers read Status to learn whether the file
        /// completed, was canceled or failed.
        /// </summary>
        event Action DownloadEnded;
    }

    /// <summary>
    /// Lifecycle states that a download file reports through its Status property.
    /// </summary>
    public enum DownloadFileStatus
    {
        /// <summary>
        /// Inicijalizirano
        /// </summary>
        INITIALIZED,
        /// <summary>
        /// Čeka
        /// </summary>
        PENDING,
        /// <summary>
        /// Pokrenuto
        /// </summary>
        RUNNING,
        /// <summary>
        /// Pauzirano
        /// </summary>
        PAUSED,
        /// <summary>
        /// Završeno
        /// </summary>
        COMPLETED,
        /// <summary>
        /// Prekinuto
        /// </summary>
        CANCELED,
        /// <summary>
        /// Iznimka
        /// </summary>
        FAILED,
    }

    /// <summary>
    /// Adds file creation and a listener start call to the base queue operations.
    /// </summary>
    public interface IDownloadService : IDownloadServiceBase
    {
        IDownloadFile CreateDownloadFile(string url, string destinationPath);

        void StartDownloadsListener();
    }

    public interface IDownloadFile : IDownloadFileBase
    {
        string Url { get; }
        string DestinationPath { get; set; }
        /// <summary>
        /// Each file carries its own settable delay as a TimeSpan.
        /// </summary>
        TimeSpan Delay { get; set; }
    }
}
