using System;

namespace JaldaLin
{
    /// <summary>
    /// The browser remote control: the app's small web server, started and stopped from RemoteControlPage.
    /// </summary>
    public interface IRemoteControl
    {
        bool IsStarted { get; }

        void Start();

        void Stop();

        void StartStop();

        String GetUrl();
    }
}
