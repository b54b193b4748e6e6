using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class PermissionChecker
    {
        public static async Task<bool> Check(Permission permission, bool feedback)
        {
            try
            {
                var permissionResult = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                if (permissionResult == PermissionStatus.Granted)
                {
                    return true;
                }

                var result = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                if (result[permission] == PermissionStatus.Granted)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                Debugger.Break();
            }

            if (feedback)
            {
                await ReportPermissionNotGranted(permission);
            }
            return false;
        }

        public static async Task ReportPermissionNotGranted(Permission permission)
        {
            var message = $"Required {permission} permission is not granted.";
            await SelmerelNavigation.Current.DisplayAlert(message);
        }

        public static Task<bool> CheckStoragePermission()
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return Task.FromResult(true);
            }
            return Check(Permission.Storage, true);
        }

    }
}
