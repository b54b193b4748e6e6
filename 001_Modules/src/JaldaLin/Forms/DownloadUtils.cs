/*
 * Reports whether the device currently has internet access according to Xamarin.Essentials;
 * limited or local-only access returns false.
 */
using Xamarin.Essentials;

namespace JaldaLin
{
    public static class ConnectivityHelper
    {
        public static bool CheckInternetConnection()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
