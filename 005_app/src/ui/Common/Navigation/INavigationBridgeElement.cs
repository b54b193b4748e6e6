namespace JaldaLin
{
    /// <summary>
    /// A page or view told by SelmerelNavigationMessageBroker that the bridge state changed.
    /// </summary>
    public interface INavigationBridgeElement
    {
        void OnMessage();
    }
}
