using System;
using System.Linq;

namespace JaldaLin
{
    public static class AppNavigationTools
    {
        /// <summary>
        /// Returns the topmost object in this priority order: alert, then popup, then the core
        /// page's visible sidebar or visible tab, then any page.
        /// </summary>
        public static Object GetTopObject()
        {
            var nav = SelmerelNavigation.Current;
            var topAlert = nav.FindTop<SelmerelAlert>().FirstOrDefault();
            if (topAlert != null)
            {
                return topAlert;
            }

            var topPopup = nav.FindTop<BasePopup>().FirstOrDefault();
            if (topPopup != null)
            {
                return topPopup;
            }

            var topPage = nav.FindTop<SelmerelCorePage>().FirstOrDefault();
            if (topPage != null)
            {
                // A core page must contain a sidebar and at least one visible tab, because First()
                // throws when nothing matches.
                var sidebar = topPage.Find<SelmerelSidebar>().First();
                if (sidebar.IsVisible)
                {
                    return sidebar;
                }

                return topPage.Find<CoreTab>().First(t => t.IsVisible);
            }

            return nav.FindTop<Xamarin.Forms.Page>().First();
        }
    }
}
