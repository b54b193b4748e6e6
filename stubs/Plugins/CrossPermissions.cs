// Stands in for Plugin.Permissions' CrossPermissions (the plugin's entry point). It is compiled into the app
// (JaldaLin.csproj includes stubs/Plugins), because it implements the app's own copy of
// Plugin.Permissions.Abstractions.IPermissions. As on a phone where the user allowed everything: all granted.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new GrantedPermissions();

        private class GrantedPermissions : IPermissions
        {
            public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Granted);

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
                Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));

            public bool OpenAppSettings()
            {
                System.Console.WriteLine("[permissions] open app settings");
                return true;
            }
        }
    }
}
