using System;

namespace JaldaLin
{
    /// <summary>
    /// The main page of the Scan Tool mode: AppNavigation starts it with the way back to the app.
    /// </summary>
    public interface IMainPageScanTool
    {
        void Init(Action tapCallback);
    }
}
