/*
 * Contract for a container that can refresh its views through one call.
 */
namespace JaldaLin
{
    public interface ISidebarContainer
    {
        void RefreshViews();
    }
}
