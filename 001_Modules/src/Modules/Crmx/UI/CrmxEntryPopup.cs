/*
 * EntryPopup subclass that adds the foreground-required and online-required navigation interfaces,
 * with no members.
 */
namespace JaldaLin
{
    public class CrmxEntryPopup : EntryPopup, INavigationForegroundRequiredElement, INavigationOnlineRequiredElement
    {
    }
}
