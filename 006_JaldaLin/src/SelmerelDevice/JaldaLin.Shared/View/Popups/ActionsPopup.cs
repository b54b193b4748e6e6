/*
 * Vertical list of action buttons with Cancel at the top, since it is added in the constructor
 * before any AddAction call; every button sets the popup result and closes it.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace JaldaLin
{
    public class ActionsPopup : SelmerelPopup
    {
        readonly StackLayout _stack;

        public System.Action Canceled { get; set; }

        public ActionsPopup()
        {
            _stack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
            };

            AddButton(Localization.Current.general_cancel, CancelHandler);

            Content = _stack;
        }

        /// <summary>
        /// Canceled runs before the result is set and the popup closes.
        /// </summary>
        void CancelHandler(object sender, EventArgs e)
        {
            Canceled?.Invoke();
            PopupResult = JaldaLin.PopupResult.Cancel;
            Close();
        }

        /// <summary>
        /// Buttons are appended in call order. The action runs first, then after a 300 ms pause the
        /// result becomes OK and the popup closes.
        /// </summary>
        public void AddAction(string text, System.Action action)
        {
            var button = new TextButton { BackgroundColor = SelmerelColors.DarkGrayColor, Text = text };
            _stack.Children.Add(button);
            button.Clicked += async (a, b) =>
            {
                action();
                await Task.Delay(300);
                PopupResult = JaldaLin.PopupResult.OK;
                Close();
            };
        }
    }
}
