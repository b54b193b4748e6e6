/*
 * Adds the foreground-required and online-required navigation interfaces to BasePopup, with no
 * members of its own.
 */
namespace JaldaLin
{
    public class CrmxBasePopup : BasePopup, INavigationForegroundRequiredElement, INavigationOnlineRequiredElement
    {
    }
}
