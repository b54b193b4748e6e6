/*
 * Notified when its context becomes active or inactive.
 */
namespace JaldaLin
{
    public interface INavigationAwareContext
    {
        void OnActivated();

        void OnDeactivated();
    }
}
