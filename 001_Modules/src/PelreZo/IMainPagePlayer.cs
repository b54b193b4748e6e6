using System;

namespace JaldaLin
{
    /// <summary>
    /// The main page of the Exhibition Player mode: AppNavigation starts it with the way back to the app and a gallery URL.
    /// </summary>
    public interface IMainPagePlayer
    {
        void Init(Action tapCallback);

        void OpenUrl(String url);
    }
}
