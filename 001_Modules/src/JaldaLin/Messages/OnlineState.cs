namespace JaldaLin.Messages
{
    /// <summary>
    /// Sent by CoreService when the bridge goes online or offline.
    /// </summary>
    public class OnlineState
    {
        public bool IsOnline { get; }

        public OnlineState(bool isOnline)
        {
            IsOnline = isOnline;
        }
    }
}
