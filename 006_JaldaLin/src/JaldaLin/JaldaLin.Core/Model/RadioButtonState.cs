/*
 * Radio button states; Neutral is zero, the default.
 */
namespace JaldaLin
{
	public enum RadioButtonState
	{
		Neutral,
		Selected,
		Unselected
	}
}
