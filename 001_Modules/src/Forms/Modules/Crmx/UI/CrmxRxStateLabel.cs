/*
 * Turns a CRMX status snapshot into one status text and colour, taking the first matching
 * condition in a fixed priority order.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxRxStateLabel : CrmxValueLabel
    {
        public CrmxRxStateLabel() {}

        public void Refresh(CoreCrmxStatus status)
        {
            bool updateMode = status.UpdateMode;
            bool installed = status.Installed;
            bool powered = status.Powered;
            bool paired = status.Paired;
            bool dmxPresent = status.DmxPresent;
            bool radioLink = status.RadioLink;
            int rssi = status.Rssi;

            //to prioritize the status: updating -> not installed -> not powered -> not paired -> no signal... ->ok is default

            string text = "";
            // Red is the default, so every state except updating (blue) and a live signal
            // (chartreuse) shows red.
            Color color = Color.Red;

            if (updateMode)
            {
                text = Localization.Current.todo_crmx_updating;
                color = Color.Blue;
            }
            else if (!installed)
            {
                text = Localization.Current.todo_crmx_not_installed;
            }
            else if (!powered)
            {
                text = Localization.Current.todo_crmx_not_powered;
            }
            else if (!paired)
            {
                text = Localization.Current.todo_crmx_not_paired;
            }
            else if (dmxPresent)
            {
                text = Localization.Current.todo_crmx_signal;
                // Signal strength maps 0–255 to a truncated percentage: rssi 200 gives 200 / 255.0
                // * 100 = 78.43, shown as 78%.
                text = $"{text} {(int)(rssi / 255.0 * 100)}%";
                color = Color.Chartreuse;
            }
            else if (radioLink)
            {
                // Radio link without DMX ranks below DMX present, so a linked receiver with no
                // data reads as no DMX rather than no signal.
                text = Localization.Current.todo_crmx_no_dmx;
            }
            else
            {
                text = Localization.Current.todo_crmx_no_signal;
            }

            Text = text;
            TextColor = color;
        }
    }
}
