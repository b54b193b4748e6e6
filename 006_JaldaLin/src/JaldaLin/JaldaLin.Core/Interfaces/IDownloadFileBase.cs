/*
 * The status of a download, plus an event raised when the download ends.
 */
using System;

namespace JaldaLin
{
    public interface IDownloadFileBase
    {
        DownloadFileStatus Status { get; }

		event Action DownloadEnded;
	}
}
