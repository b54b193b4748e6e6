/*
 * Sets the sidebar font size on a TextButton for every sidebar entry.
 */
namespace JaldaLin {
    public class SidebarButton : TextButton {
        public SidebarButton() {
            FontSize = App.Sizes.SidebarButtonFontSize;
        }
    }
}
