/*
 * A page that shows text in an editable editor, with toolbar actions to copy it, share it as text
 * through INativeService and, when a path is given, share the file through FileTransferHelper.
 * Failures in either share action only reach Debugger.Break.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class DevelopmentTextPage : SelmerelBasePage
    {
        private Editor _editor;
        private string _path;

        public DevelopmentTextPage(string title, string text, string path)
        {
            Title = title;
            _path = path;
            _editor = new Editor() { Text = text };

            Content = new ScrollView { Content = _editor };

            // share text
            ToolbarItems.Add(new ToolbarItem
            {
                Text = "Copy",
                Command = new Command(() => {
                    // Copy uses the original text passed in, while the Text action shares the
                    // editor's current content, including edits.
                    Clipboard.SetTextAsync(text);
                })
            });

            ToolbarItems.Add(new ToolbarItem
            {
                Text = "Text",
                Command = new Command(ShareTextHandler)
            });

            // The File button exists only when a non-empty path was supplied.
            if (!string.IsNullOrEmpty(_path))
            {
                // share file
                ToolbarItems.Add(new ToolbarItem
                {
                    Text = "File",
                    Command = new Command(ShareFileHandler)
                });
            }
        }

        private void ShareTextHandler()
        {
            try
            {
                var text = _editor.Text;
                // The null-conditional call skips sharing when the container yields null.
                SelmerelContainer.Current.Resolve<INativeService>()?.ShareText(text);
            }
            catch (System.Exception)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        private async void ShareFileHandler()
        {
            try
            {
                await FileTransferHelper.ShareFile(_path);
            }
            catch (System.Exception)
            {
                System.Diagnostics.Debugger.Break();
            }
        }
    }
}
