/*
 * Shows the given HTML across the whole page in a SelmerelWebView, under the release notes title.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class ReleaseNotesPage : SelmerelPage
    {
        public ReleaseNotesPage(string html)
            : base(false)
        {
            Title = Localization.Current.about_show_release_notes;
            
            Content = new SelmerelWebView { Html = html };
        }
    }
}
