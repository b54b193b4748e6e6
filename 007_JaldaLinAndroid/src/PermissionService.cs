/*
 * Maps an app permission to a platform permission and checks it, or requests it when asked. On
 * newer Android versions, storage read is reported as granted without any check.
 */
using System;
using System.Threading.Tasks;
using ApplicationInfo = Android.Content.PM.ApplicationInfo;
using PackageInfo = Android.Content.PM.PackageInfo;
using PackageManagerFlags = Android.Content.PM.PackageManagerFlags;

namespace JaldaLin
{
    
    class PermissionService : SelmerelPermissionServiceBase
    {
	    public override async Task<bool> CheckPermission(SelmerelPermission selmerelPermission, bool request)
	    {
		    Xamarin.Essentials.Permissions.BasePlatformPermission permission = null;

		    switch (selmerelPermission)
		    {
			    case SelmerelPermission.PendantClient:
				    permission = new BluetoothClientPermission();
				    break;

				case SelmerelPermission.PendantAdmin:
					permission = new BluetoothAdminPermission();
					break;

				case SelmerelPermission.LocationWhenInUse:
					permission = new Xamarin.Essentials.Permissions.LocationWhenInUse();
					break;

				case SelmerelPermission.StorageRead:
					permission = new Xamarin.Essentials.Permissions.StorageRead();
					break;
		    }

		    // Q is API 29. From that level on, StorageRead returns true straight away and skips
		    // CheckResult.
		    var isAndroidQ = Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q;

			if (selmerelPermission==SelmerelPermission.StorageRead && isAndroidQ)
			{
				return true;
			}

			// CheckResult receives the request flag, so whether the user is prompted is decided
			// there.
			return await CheckResult(permission, request);
	    }
    }
}
