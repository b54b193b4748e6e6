/*
 * Holds one download's status and details, and raises DownloadEnded when the status changes to
 * COMPLETED, CANCELED or FAILED.
 */
namespace JaldaLin
{
    using System;

    public class DownloadFile : IDownloadFileBase
    {
        private DownloadFileStatus _status;

        public DownloadFileStatus Status
        {
            get => _status;
            set
            {
                // Assigning the current status again returns early, so the event fires once per
                // change into an end state; going from FAILED to CANCELED fires it a second time.
                if (Equals(_status, value))
                {
                    return;
                }

                _status = value;
                if (_status == DownloadFileStatus.COMPLETED || _status == DownloadFileStatus.CANCELED ||
                    _status == DownloadFileStatus.FAILED)
                {
                    OnDownloadEnded();
                }
            }
        }

        public event Action DownloadEnded;

        protected virtual void OnDownloadEnded()
        {
            DownloadEnded?.Invoke();
        }

        public string StatusDetails { get; set; } = "";
    }
}
