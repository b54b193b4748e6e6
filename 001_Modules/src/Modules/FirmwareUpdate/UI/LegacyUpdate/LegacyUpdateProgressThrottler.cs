/*
 * Passes progress positions from the progress page to LegacyUpdater.Current.SetProgress through
 * the GenericThrottler base.
 */
namespace JaldaLin
{
    public class LegacyUpdateProgressThrottler : GenericThrottler
    {
        int _progress;

        public LegacyUpdateProgressThrottler() : base(1000)
        {
        }

        public void Send(int progress)
        {
            QueueNull();
            _progress = progress;
            QueueSend();
        }

        /// <summary>
        /// Reads the field when it runs, so the most recently stored value is the one sent.
        /// </summary>
        protected override void OnSend()
        {
            LegacyUpdater.Current.SetProgress(_progress);
        }
    }
}
