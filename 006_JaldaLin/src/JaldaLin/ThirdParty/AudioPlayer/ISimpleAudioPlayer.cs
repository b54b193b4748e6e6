/*
 * Audio player contract: Load from a stream or a file name returns a bool result, and Play, Pause,
 * Stop and Seek control playback. Volume, Balance and Loop are settable, and PlaybackEnded is an
 * event.
 */
using System;
using System.IO;


namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer : IDisposable
    {
        event EventHandler PlaybackEnded;
        double Duration { get; }
        double CurrentPosition { get; }
        double Volume { get; set; }
        double Balance { get; set; }
        bool IsPlaying { get; }
        bool Loop { get; set; }
        bool CanSeek { get; }

        bool Load(Stream audioStream);
        bool Load(string fileName);
        void Play();
        void Pause();
        void Stop();
        void Seek(double position);
    }
}
