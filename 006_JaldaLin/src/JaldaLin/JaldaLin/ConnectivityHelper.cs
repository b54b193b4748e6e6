/*
 * Reports whether the device currently has internet access, using Xamarin.Essentials connectivity.
 */
namespace JaldaLin
{
    using Xamarin.Essentials;

    public static class ConnectivityHelper
    {
        public static bool CheckInternetConnection()
        {
            return Connectivity.NetworkAccess.Equals(NetworkAccess.Internet);
        }
    }
}
