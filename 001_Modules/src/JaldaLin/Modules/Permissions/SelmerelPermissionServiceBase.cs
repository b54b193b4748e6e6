using System.Threading.Tasks;
using Xamarin.Essentials;

namespace JaldaLin
{
    public abstract class SelmerelPermissionServiceBase : ISelmerelPermissionService
    {
        private const string TAG = "Permissions/SelmerelPermissionServiceBase";

        public abstract Task<bool> CheckPermission(SelmerelPermission selmerelPermission, bool request);

        // Granted, or (when asked to) requested from the user and granted then; no permission needed is granted.
        protected async Task<bool> CheckResult(Permissions.BasePlatformPermission permission, bool request)
        {
            if (permission == null)
            {
                return true;
            }
            var status = await permission.CheckStatusAsync();
            Logger.Info(TAG, $"permission:{permission.GetType().Name}, status:{status}, request:{request}");
            if (status != PermissionStatus.Granted && request)
            {
                status = await permission.RequestAsync();
            }
            return status == PermissionStatus.Granted;
        }
    }
}
