/*
 * A test page whose two buttons round-trip a backup through XML. The first button builds a backup
 * with BackupWriter, serializes it to a newly generated file path and remembers that path in
 * _path. The second button reads that file back as jaldalin_backup, so it depends on the first
 * having run. Both buttons report errors as alerts and end with a FINISHED alert.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using JaldaLin.Backup;
using JaldaLin.Messages;
using Selmerel.Content;
using FontAwesome;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class TestPage : SelmerelPage
    {
        public TestPage()
        {
            Title = "TestPage";

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { },
                    new ColumnDefinition { }
                }
            };

            var button_serialize = new Button() { Text = "Serialize" };
            button_serialize.Clicked += async (s, e) =>
            {
                try
                {
                    var b = BackupWriter.Create("hello");

                    XmlSerializer serializer = new XmlSerializer(typeof(jaldalin_backup));
                    _path = SelmerelFileTools.GenerateBackupFilePath();

                    // FileMode.Create overwrites any existing file, and UTF8Encoding(false) writes
                    // no byte order mark.
                    using (StreamWriter writer = new StreamWriter(File.Open(_path, FileMode.Create), new System.Text.UTF8Encoding(false)))
                    {
                        serializer.Serialize(writer, b);
                    }
                }
                catch (Exception ex)
                {
                    await SelmerelNavigation.Current.DisplayAlert(ex.Message);
                }
                finally
                {
                    // Because this is in finally, FINISHED also follows the error alert.
                    await SelmerelNavigation.Current.DisplayAlert("FINISHED");
                }
            };
            grid.Children.Add(button_serialize, 0, 0);

            var button_deserialize = new Button() { Text = "deSerialize" };
            button_deserialize.Clicked += async (s, e) =>
            {
                try
                {
                    // If Serialize has not run, _path is null and File.OpenRead throws, which
                    // lands in the catch and shows as an alert. The XML reader prohibits DTD
                    // processing and has no resolver, so it does not fetch or expand external
                    // entities.
                    using (StreamReader reader = new StreamReader(File.OpenRead(_path)))
                    using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(jaldalin_backup));
                        // The result is discarded, so the button only checks that the file
                        // deserializes.
                        serializer.Deserialize(xmlReader);
                    }
                }
                catch (Exception ex)
                {
                    await SelmerelNavigation.Current.DisplayAlert(ex.Message);
                }
                finally
                {
                    await SelmerelNavigation.Current.DisplayAlert("FINISHED");
                }
            };
            grid.Children.Add(button_deserialize, 1, 0);

            SetContent(grid);
        }

        string _path;
    }
}
