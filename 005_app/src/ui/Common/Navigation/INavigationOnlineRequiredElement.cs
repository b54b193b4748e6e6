namespace JaldaLin
{
    /// <summary>
    /// A page or popup that SelmerelNavigationMessageBroker closes when the bridge goes offline.
    /// </summary>
    public interface INavigationOnlineRequiredElement
    {
    }
}
