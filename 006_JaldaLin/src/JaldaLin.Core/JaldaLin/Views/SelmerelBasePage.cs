/*
 * Base page that keeps a developer button for its subclasses and shows lists of actions in a
 * popup. Subclasses call CreateReportButton once, with a callback that places the button, and call
 * RaiseReportButton after adding layout children. Each time the page appears, Development
 * refreshes the button.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelBasePage : BasePage
    {
        protected DeveloperButton DeveloperButton;

        protected override void OnAppearing()
        {
            base.OnAppearing();
           Development.UpdateDeveloperButton(DeveloperButton);
        }

        /// <summary>
        /// The layout callback decides where the created button goes, and the returned button is
        /// kept for later update and raise calls.
        /// </summary>
        protected void CreateReportButton(Action<View> layout)
        {
            DeveloperButton = Development.CreateDeveloperButton(layout);
        }

        protected void RaiseReportButton(Layout layout)
        {
            Development.RaiseDeveloperButton(layout,DeveloperButton);
        }

        public void DisplayActionCommands(string title, CancelCommand cancel, DestructionCommand destruction,
            params ActionCommand[] buttons)
        {
            DisplayActionPopupCommands(title, cancel, destruction, buttons);
        }

        /// <summary>
        /// Actions are added in a fixed order: cancel first, then the destructive one, then the
        /// others as given. A null cancel or destruction entry is skipped.
        /// </summary>
        private void DisplayActionPopupCommands(string title, CancelCommand cancel, DestructionCommand destruction,
            params ActionCommand[] buttons)
        {
            var actionPopup = new ActionsPopup()
            {
                Title = title
            };

            if (cancel != null)
            {
                actionPopup.AddAction(cancel.Text,cancel.Action);
            }

            if (destruction != null)
            {
                actionPopup.AddAction(destruction.Text, destruction.Action);
            }
            
            foreach (var button in buttons)
            {
                actionPopup.AddAction(button.Text, button.Action);
            }

            actionPopup.Show(this);
        }
    }
}
