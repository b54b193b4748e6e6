using Selmerel.UI.Forms;
using System;
using System.IO;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace JaldaLin
{
    public class AboutPage : SelmerelPage
    {
        private readonly TextButton _releaseNotesButton;

        public AboutPage()
        {
            Title = AppInfo.ToNext(Localization.Current.sidebar_about);

            // navigation bar buttons
            var button = new ToolbarButton(ToolbarButton.Type.Share);
            button.Clicked += ShareButtonHandler;
            AddNavigationBarItem(button);

            _releaseNotesButton = new TextButton { Text = Localization.Current.about_show_release_notes };
            _releaseNotesButton.Clicked += ReleaseNotesButtonClickedHandler;

            var html = AboutBuilder.GetAboutHtml();
            var webview = new SelmerelWebView { Html = html };
            var name = new SelmerelLabel { Text = AppInfo.AppName, VerticalTextAlignment = TextAlignment.Center };
            var version = new SelmerelLabel { Text = AppInfo.GetAppVersionString(), VerticalTextAlignment = TextAlignment.Center };
            // The negative horizontal margin cancels the grid padding, so the divider spans the
            // full width.
            var divider = new BoxView { BackgroundColor = SelmerelColors.DarkGrayColor, Margin = new Thickness(-SelmerelSizes.Spacing,  0) };
            // The rows are name, version, release notes button, a gap, a 2-high divider, and the
            // web view filling the rest.
            var grid = new Grid
            {
                Padding = SelmerelSizes.Spacing,
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(SelmerelSizes.Header, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(SelmerelSizes.StandardHeight, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(SelmerelSizes.Spacing, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(2, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
            };

            grid.Children.Add(name, 0, 0);
            grid.Children.Add(version, 0, 1);
            grid.Children.Add(_releaseNotesButton, 0, 2);
            grid.Children.Add(divider, 0, 4);
            grid.Children.Add(webview, 0, 5);

            SetContent(grid);

            ActivateHiddenFeature();
        }

        private async void ShareButtonHandler()
        {
            try
            {
                var isAndroid = SystemInfo.Current.IsAndroid;
                var isIos = SystemInfo.Current.IsIOS;
                var html = GetReleaseNotesHtml(isAndroid, isIos);

                // The notes are written to a file first because sharing takes a file path. Any
                // earlier copy is overwritten.
                File.WriteAllText(SelmerelFileTools.ReleaseNotesHtml, html);
                await FileTransferHelper.ShareFile(SelmerelFileTools.ReleaseNotesHtml);
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        private void ReleaseNotesButtonClickedHandler(object sender, EventArgs e)
        {
            try
            {
                var isAndroid = SystemInfo.Current.IsAndroid;
                var isIos = SystemInfo.Current.IsIOS;
                var html = GetReleaseNotesHtml(isAndroid, isIos);
                var page = new ReleaseNotesPage(html);

                SelmerelNavigation.Current.PushAsync(page);
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        private static string GetReleaseNotesHtml(bool droid, bool ios)
        {
            // The bundled file used depends on IsNext. These bundled notes are always loaded.
            var file = SystemInfo.Current.IsNext ? "release_notes_next.xml" : "release_notes.xml";
            XmlReleaseNotes.ReleaseNotes base_ = null;
            XmlReleaseNotes.ReleaseNotes downloaded = null;
            string downloadedHtml = null;

            using (var stream = ResourceHelper.GetResourceStream(file, false))
            {
                base_ = XmlTools.Deserialize<XmlReleaseNotes.ReleaseNotes>(stream);
            }

            var xmlPath = SelmerelFileTools.DownloadedReleaseNotesXml;
            // Downloaded XML notes are passed along with the bundled notes when that file exists.
            if (File.Exists(xmlPath))
            {
                using (FileStream stream = new FileStream(xmlPath, FileMode.Open))
                {
                    downloaded = XmlTools.Deserialize<XmlReleaseNotes.ReleaseNotes>(stream);
                }
            }

            var htmlPath = SelmerelFileTools.DownloadedReleaseNotesHtml;
            // Downloaded HTML takes precedence over downloaded XML. The XML is dropped so that
            // only the bundled notes and the HTML are passed on.
            if (File.Exists(htmlPath))
            {
                downloadedHtml = File.ReadAllText(htmlPath);
                downloaded = null;
            }

            return XmlReleaseNotes.GetReleaseNotesHtml(base_, downloaded, downloadedHtml, droid, ios);
        }

        /// <summary>
        /// The hidden feature turns on the developer features.
        /// </summary>
        protected override void OnHiddenFeature()
        {
            AppFeatures.ConfigureDevFeatures();
        }
    }
}
