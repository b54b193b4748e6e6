/*
 * Prompt answer: Default is 0, Destructive 1, Cancel 2.
 */
namespace JaldaLin
{
	public enum ConfirmationResult
	{
		Default = 0,
		Destructive,
		Cancel
	}
}
