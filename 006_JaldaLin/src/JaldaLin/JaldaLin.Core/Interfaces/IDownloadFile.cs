/*
 * A download from Url to a settable DestinationPath, with a configurable Delay.
 */
using System;

namespace JaldaLin
{
    public interface IDownloadFile : IDownloadFileBase
    {
        string Url { get; }

        string DestinationPath { get; set; }

		TimeSpan Delay { get; set; }
	}
}
