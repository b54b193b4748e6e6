// Stand-in for Xamarin.CommunityToolkit's MediaElement (Xamarin.CommunityToolkit.UI.Views.MediaElement) and its
// MediaSource: it decodes nothing; it reports on standard output what it is asked to play or stop.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public abstract class MediaSource
    {
        public static MediaSource FromFile(string file) => new FileMediaSource { File = file };
    }

    public class FileMediaSource : MediaSource
    {
        public string File { get; set; }

        public override string ToString() => File;
    }

    public class MediaElement : View
    {
        public MediaSource Source { get; set; }

        public bool IsPlaying { get; private set; }

        public void Play()
        {
            IsPlaying = true;
            Console.WriteLine($"[media] playing {Source}");
        }

        public void Stop()
        {
            IsPlaying = false;
            Console.WriteLine($"[media] stopped {Source}");
        }
    }
}
