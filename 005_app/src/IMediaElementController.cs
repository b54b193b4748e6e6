/*
 * Contract through which a media element's playback state, position, duration, size, volume and
 * buffering progress are read and written. It also receives callbacks when media opens, ends,
 * fails or finishes seeking. Duration is nullable, so it can stay unset.
 */
using System;

namespace JaldaLin
{
    public interface IMediaElementController
    {
        double BufferingProgress { get; set; }

        MediaElementState CurrentState { get; set; }

        TimeSpan? Duration { get; set; }

        TimeSpan Position { get; set; }

        int VideoHeight { get; set; }

        int VideoWidth { get; set; }

        double Volume { get; set; }

        void OnMediaEnded();

        void OnMediaFailed();

        void OnMediaOpened();

        void OnSeekCompleted();
    }
}
