namespace JaldaLin.Messages
{
    /// <summary>
    /// Sent when the app goes to the foreground or the background.
    /// </summary>
    public class ForegroundState
    {
        public bool IsForeground { get; }

        public ForegroundState(bool isForeground)
        {
            IsForeground = isForeground;
        }
    }
}
