/*
 * Test page that hosts a KeypadView and then fills KeypadData from the app's targets and lights
 * through KeypadAdapter.FromApp.
 */
using JaldaLin.Keypad;
using Xamarin.Forms;

namespace JaldaLin
{

    public class KeypadTestPage : SelmerelPage
    {

        public KeypadTestPage()
        {
            Title = nameof(KeypadTestPage);
            var grid = new Grid();
            
            grid.Children_Add(new KeypadView(), 0, 0);
            SetContent(grid);
            
            KeypadAdapter.FromApp();
        }

    }
}
