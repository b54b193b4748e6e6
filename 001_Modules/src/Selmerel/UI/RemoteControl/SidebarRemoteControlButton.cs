/*
 * Sidebar entry that opens RemoteControlPage under the localized remote control title.
 */
namespace JaldaLin
{
    public class SidebarRemoteControlButton : SidebarPageButton<RemoteControlPage>
    {
        public SidebarRemoteControlButton() : base(Localization.Current.todo_remote_control)
        {
        }
    }
}
