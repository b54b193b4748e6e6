/*
 * Button with the localized search text; tapping it runs the given action through a Command.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxSearchButton : TextButton
    {
        public DmxSearchButton(Action action)
        {
            Text = Localization.Current.dmx_search_button;
            Command = new Command(action);
        }
    }
}
