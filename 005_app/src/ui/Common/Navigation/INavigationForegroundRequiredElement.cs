namespace JaldaLin
{
    /// <summary>
    /// A page or popup that SelmerelNavigationMessageBroker closes when the app goes to the background.
    /// </summary>
    public interface INavigationForegroundRequiredElement
    {
    }
}
