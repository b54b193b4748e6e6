/*
 * Sidebar button that builds a new T on every click and pushes it, so T needs a parameterless
 * constructor.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class SidebarPageButton<T> : SidebarButton where T : ISelmerelPage, new()
    {
        public SidebarPageButton(string text)
        {
            Text = text;
            Clicked += (a, b) =>
            {
                var page = new T();
                SelmerelNavigation.Current.PushAsync(page);
            };
        }
    }
}
