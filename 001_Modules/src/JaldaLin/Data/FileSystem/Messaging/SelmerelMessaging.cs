namespace JaldaLin
{
    /// <summary>
    /// The app's messages between pages and services, through the registered ISelmerelMessaging.
    /// </summary>
    public static class SelmerelMessaging
    {
        public static ISelmerelMessaging Current => SelmerelContainer.Current.Resolve<ISelmerelMessaging>();
    }
}
