using System.Threading.Tasks;

namespace JaldaLin
{
    public interface ISelmerelPermissionService
    {
        Task<bool> CheckPermission(SelmerelPermission selmerelPermission, bool request);
    }
}
