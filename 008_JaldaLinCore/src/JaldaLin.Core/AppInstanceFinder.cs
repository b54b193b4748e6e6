namespace JaldaLin
{
    public static class AppInstanceFinder
    {
        public static string GetDeviceAddress() =>
            SelmerelContainer.Current.Resolve<INativeService>().GetDeviceInternetAddress();
    }
}
