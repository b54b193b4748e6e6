using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace JaldaLin
{
    /// <summary>
    /// Release notes as shipped in the resource release_notes.xml and as downloaded with the firmware.
    /// </summary>
    public static class XmlReleaseNotes
    {
        [XmlRoot("ReleaseNotes")]
        public class ReleaseNotes
        {
            [XmlElement("Release")]
            public List<Release> Releases { get; set; } = new List<Release>();
        }

        public class Release
        {
            [XmlAttribute]
            public string Version { get; set; }

            [XmlAttribute]
            public string Date { get; set; }

            [XmlElement("Note")]
            public List<Note> Notes { get; set; } = new List<Note>();
        }

        public class Note
        {
            /// <summary>android, ios or empty for all platforms</summary>
            [XmlAttribute]
            public string Platform { get; set; }

            [XmlText]
            public string Text { get; set; }
        }

        public static string GetReleaseNotesHtml(ReleaseNotes base_, ReleaseNotes downloaded, string downloadedHtml, bool droid, bool ios)
        {
            if (downloadedHtml != null)
            {
                return downloadedHtml;
            }

            // downloaded releases replace the shipped ones of the same version
            var releases = (downloaded?.Releases ?? new List<Release>())
                .Concat(base_?.Releases ?? new List<Release>())
                .GroupBy(r => r.Version).Select(g => g.First());

            var html = new StringBuilder("<html><body>");
            foreach (var release in releases)
            {
                html.Append($"<h3>{WebUtility.HtmlEncode(release.Version)} ({WebUtility.HtmlEncode(release.Date)})</h3><ul>");
                foreach (var note in release.Notes.Where(n => string.IsNullOrEmpty(n.Platform) || (droid && n.Platform == "android") || (ios && n.Platform == "ios")))
                {
                    html.Append($"<li>{WebUtility.HtmlEncode(note.Text)}</li>");
                }
                html.Append("</ul>");
            }
            return html.Append("</body></html>").ToString();
        }
    }
}
