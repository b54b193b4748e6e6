/*
 * Wraps the platform web view so it can be filled with an HTML string and shows no background of
 * its own. Navigation to file URLs stays inside the view. Every other link is blocked here and
 * handed on: mailto links open an email draft, and the rest open in the browser.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelWebView : WebView
    {
        public SelmerelWebView()
        {
            Effects.Add(new TransparentBackgroundEffect());
            Navigating += NavigatingHandler;
        }

        /// <summary>
        /// The property can only be set; each assignment replaces Source with a new
        /// HtmlWebViewSource.
        /// </summary>
        public string Html
        {
            set
            {
                Source = new HtmlWebViewSource
                         {
                             Html = value
                         };
            }
        }

        private void NavigatingHandler(object sender, WebNavigatingEventArgs e)
        {
            // URLs starting with "file" load inside the view, so content of the page's own kind
            // still renders.
            if(e.Url.StartsWith("file", StringComparison.InvariantCulture))
            {
                return;
            }

            e.Cancel = true;

            if(e.Url.StartsWith("mailto", StringComparison.InvariantCulture))
            {
                // The "mailto:" prefix is removed and the rest becomes the only recipient of an
                // empty draft.
                string email = e.Url.Replace("mailto:", string.Empty);
                SendMail(email);

                return;
            }

            Browser.OpenAsync(new Uri(e.Url));
        }

        /// <summary>
        /// The method is async void, so errors are caught here and shown as an alert on the current
        /// page instead of being lost.
        /// </summary>
        private async void SendMail(string email)
        {
            try
            {
                await Xamarin.Essentials.Email.ComposeAsync(new EmailMessage(string.Empty, string.Empty, new [] { email }));
            }
            catch(Exception ex)
            {
                await App.CurrentPage.DisplayAlert(ex.Message);
            }
        }
    }
}
