using System.Net;
using System.Text;

namespace JaldaLin
{
    public static class AboutBuilder
    {
        public static string GetAboutHtml()
        {
            var l = Localization.Current;
            var html = new StringBuilder("<html><body>");
            html.Append($"<p>{WebUtility.HtmlEncode(AppInfo.AppName)} {WebUtility.HtmlEncode(AppInfo.GetAppVersionString(true))}</p>");
            foreach (var heading in new[] { l.about_germany + ", " + l.about_munich, l.about_general_manager, l.about_technical_support, l.about_europe, l.about_north_america, l.about_asia })
            {
                html.Append($"<h4>{WebUtility.HtmlEncode(heading)}</h4>");
            }
            return html.Append("</body></html>").ToString();
        }
    }
}
