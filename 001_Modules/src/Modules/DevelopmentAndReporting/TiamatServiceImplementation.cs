using System;

namespace JaldaLin
{
    /// <summary>
    /// The analytics back end: it has no server here, so it logs what it would report.
    /// </summary>
    public class TiamatServiceImplementation : ITiamatService
    {
        private const String TAG = "TiamatService";

        public void OnAppStart()
        {
            Logger.Info(TAG);
        }

        public void OnAppResume()
        {
            Logger.Info(TAG);
        }

        public void SessionStart()
        {
            Logger.Info(TAG);
        }

        public void SessionSend()
        {
            Logger.Info(TAG);
        }
    }
}
