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

		public void Show(BasePage page)
		{
			page.DisplayActionSheetCommands(Localization.Current.general_jaldalin, _cancel, _destruction, _commands.ToArray());
		}
  	}
}
