/*
 * Playback states reported through IMediaElementController.CurrentState.
 */
namespace JaldaLin
{
    public enum MediaElementState
    {
        Closed,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped
    }
}
