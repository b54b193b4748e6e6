/*
 * Read-only pairs of a label and a callback for action sheets. The two subclasses add no members
 * and only mark an entry as the cancel or destructive button.
 */
namespace JaldaLin
{
	public class ActionCommand
	{
		public readonly string Text;
		public readonly System.Action Action;

		public ActionCommand(string text, System.Action action)
		{
			Text = text;
			Action = action;
		}
	}

	public class DestructionCommand : ActionCommand
	{
		public DestructionCommand(string text, System.Action action) : base(text, action) {}
	}

	public class CancelCommand : ActionCommand
	{
		public CancelCommand(string text, System.Action action) : base(text, action) { }
	}
}
