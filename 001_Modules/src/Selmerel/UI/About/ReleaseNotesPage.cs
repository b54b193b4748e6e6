/*
 * Shows release notes HTML in a web view page, and opens the infrared signal popup when the page's
 * hidden feature is triggered.
 */
using Selmerel.UI.Forms;

namespace JaldaLin
{
    public class ReleaseNotesPage : SelmerelPage
    {
        public ReleaseNotesPage(string html)
        {
            Title = Localization.Current.about_show_release_notes;
            
            var webView = new SelmerelWebView() { Html = html };
            
            SetContent(webView);
            
            // Arms the base page's hidden feature so that OnHiddenFeature can open the popup.
            ActivateHiddenFeature();
        }

        protected override void OnHiddenFeature()
        {
            var popup = new SendInfraredSignalPopup();
            SelmerelNavigation.Current.ShowPopup(popup);
        }
    }
}
