/*
 * Contract for a view that can be refreshed through one parameterless call.
 */
namespace JaldaLin
{
    public interface ISidebarView
    {
        void Refresh();
    }
}
