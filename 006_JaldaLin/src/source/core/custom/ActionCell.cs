/*
 * Text cell that runs the given callback on every tap; with no callback, tapping it does nothing.
 */
using System;

using Xamarin.Forms;

namespace JaldaLin
{
    public class ActionCell : TextCell
    {
        public ActionCell(string text, Action tapped = null)
        {
            Text = text;

            if (tapped != null)
            {
                Tapped += (sender, e) =>
                {
                    tapped();
                };
            }
        }
    }
}
