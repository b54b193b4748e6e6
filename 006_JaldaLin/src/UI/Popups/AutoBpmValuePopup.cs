/*
 * Lists five BPM choices as buttons stacked one per grid row. Pressing a button stores its index
 * as BpmValue and closes with OK, while Cancel closes and leaves BpmValue unchanged.
 */
using System;
using JaldaLin.Strings;
using Xamarin.Forms;

namespace JaldaLin
{
    public class AutoBpmValuePopup : SelmerelPopup
    {
        public int BpmValue { get; private set; }

        public AutoBpmValuePopup()
        {
            var layout = new Grid();
            int i = 0;

            for (var j = 0; j < 5; j++)
            {
                // The Tag holds the index 0 to 4; BpmValue receives that index, not the caption
                // text.
                var button = new TextButton { Text = BpmIndex.ToBpmString(j), Tag = j };
                button.Clicked += BpmButtonClickedHandler;
                layout.Children.Add(button, 0, i++);
            }

            Content = layout;

            AddButton(Localization.Current.general_cancel, CancelHandler);
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        private void BpmButtonClickedHandler(object sender, EventArgs e)
        {
            var tag = (int)(sender as TextButton).Tag;

            BpmValue = tag;
            PopupResult = PopupResult.OK;
            Close();
        }
    }
}
