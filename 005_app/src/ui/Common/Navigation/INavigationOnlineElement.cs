namespace JaldaLin
{
    /// <summary>
    /// A page or view told by SelmerelNavigationMessageBroker that the bridge went online or offline.
    /// </summary>
    public interface INavigationOnlineElement
    {
        void OnMessage(bool online);
    }
}
