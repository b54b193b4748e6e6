/*
 * Offers five buttons for indexes 0 to 4, labelled through BpmIndex.ToBpmString, and closes on the
 * first tap. A tap stores the button's index in BpmValue and sets the result to OK. Cancel sets
 * the result to Cancel and leaves BpmValue at 0.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class AutoBpmValuePopup : SelmerelPopup
    {
        public Int32 BpmValue { get; private set; }

        public AutoBpmValuePopup()
        {
            var container = new Grid();
            var row = 0;
            for (var bpmIndex = 0; bpmIndex < 5; bpmIndex++)
            {
                var button = new TextButton
                {
                    Text = BpmIndex.ToBpmString(bpmIndex),
                    Tag = bpmIndex
                };
                button.Clicked += BpmButtonClickedHandler;
                container.Children_Add(button, 0, row++);
            }

            Content = container;

            AddButton(Localization.Current.general_cancel, CancelHandler);
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        private void BpmButtonClickedHandler(object sender, EventArgs e)
        {
            // Tag holds the loop index as a boxed Int32, so this unboxing cast matches. BpmValue
            // receives that index, not a converted rate.
            var bpmIndex = (Int32) ((TextButton)sender).Tag;
            BpmValue = bpmIndex;
            PopupResult = PopupResult.OK;
            Close();
        }
    }
}
