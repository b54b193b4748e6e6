/*
 * Collects at most one cancel entry, at most one destructive entry and any number of plain
 * commands. It then shows them either through the app navigation's action sheet or through a
 * page's DisplayActionSheetCommands.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace JaldaLin
{
	public class ActionSheetBuilder
	{
		CancelCommand _cancel;
		DestructionCommand _destruction;
		readonly List<ActionCommand> _commands;

		public ActionSheetBuilder()
		{
			_commands = new List<ActionCommand>();
		}

		/// <summary>
		/// A second call breaks into an attached debugger and then replaces the earlier entry, and
		/// AddDestruction works the same way. The cancel action is empty, so choosing it only
		/// closes the sheet.
		/// </summary>
		public void AddCancel()
        {
            if (_cancel != null)
            {
                Debugger.Break();
            }

			_cancel = new CancelCommand(Localization.Current.general_cancel, () => { });
		}

		public void AddDestruction(string text, System.Action action)
        {
            if (_destruction != null)
            {
                Debugger.Break();
            }

            _destruction = new DestructionCommand(text, action);
        }

        public void AddCommand(string text, System.Action action)
        {
            _commands.Add(new ActionCommand(text, action));
        }

		/// <summary>
		/// This method is async void, so the caller cannot await the sheet and continues before a
		/// choice is made.
		/// </summary>
		public async void Show()
		{
			var sheet = SelmerelNavigation.Current.CreateActionSheet().SetTitle(Localization.Current.general_jaldalin);
			if (_cancel != null) sheet.AddCancel(_cancel.Text, _cancel.Action);
			if (_destruction != null) sheet.AddDestruction(_destruction.Text, _destruction.Action);
			foreach (var command in _commands) sheet.AddItem(command.Text, command.Action);
			await sheet.Display();
		}

		public void Show(BasePage page)
		{
			page.DisplayActionSheetCommands(Localization.Current.general_jaldalin, _cancel, _destruction, _commands.ToArray());
		}
  	}
}
