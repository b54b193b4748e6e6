/*
 * Event data for a color radio button: its index, whether it is selected, and a scroll request
 * that defaults to true.
 */
using System;
namespace JaldaLin
{
    public class ColorRadioButtonEventArgs : EventArgs
    {
        public int ButtonIndex { get; set; }

        public bool IsSelected { get; set; }

        public bool ShouldScroll { get; set; } = true;
    }
}
