namespace JaldaLin
{
    /// <summary>
    /// A page or view told by SelmerelNavigationMessageBroker that the data was reloaded.
    /// </summary>
    public interface INavigationDataElement
    {
        void OnMessage();
    }
}
