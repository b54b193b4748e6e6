namespace JaldaLin
{
    /// <summary>
    /// A view told by SelmerelNavigationMessageBroker how far the layers broadcast is.
    /// </summary>
    public interface INavigationLayersBroadcastElement
    {
        void OnMessage(int progress);
    }
}
