/*
 * Collects entries for one action sheet: at most one cancel entry, at most one destructive entry,
 * and ordinary commands kept in the order added. Show hands them all to the page.
 */
using System.Collections.Generic;
using JalreZo.UX;
using JaldaLin;

namespace JalreZo.UX
{
    public class ActionSheetBuilder
    {
        private CancelCommand _cancel;
        private DestructionCommand _destruction;
        private readonly List<ActionCommand> _commands;

		public ActionSheetBuilder()
        {
            _commands = new List<ActionCommand>();
		}
        
		public void AddCancel()
		{
			// A second call breaks into an attached debugger and then replaces the earlier entry.
			if(_cancel != null)
			{
				System.Diagnostics.Debugger.Break();
			}

			_cancel = new CancelCommand("Cancel", () => { });
		}

        public void AddDestruction(string text, System.Action action)
        {
            if (_destruction != null)
            {
                System.Diagnostics.Debugger.Break();
            }

            _destruction = new DestructionCommand(text, action);
        }

        public void AddCommand(string text, System.Action action)
		{
            _commands.Add(new ActionCommand(text, action));
		}

        public void Show(BasePage page)
        {
            // A missing cancel or destructive entry is passed as null.
            page.DisplayActionSheetCommands("JalreZo", _cancel, _destruction, _commands.ToArray());
        }
    }
}
