using System;

namespace JaldaLin
{
    /// <summary>
    /// Pass-on-control bookkeeping: a change that matters (a saved program, a new target...) makes the setup
    /// on this phone its own again, no longer the one received from another phone.
    /// </summary>
    public static class PassOnControl
    {
        private const String TAG = "PassOnControl";

        public static void OnImportantChanges()
        {
            Logger.Info(TAG, "OnImportantChanges");
            SelmerelPref.current_setup_was_received = false;
        }
    }
}
