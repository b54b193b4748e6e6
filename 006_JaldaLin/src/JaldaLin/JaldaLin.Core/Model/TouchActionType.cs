/*
 * Touch phases; Move is an alias of Moved, both value 2.
 */
namespace JaldaLin
{
    public enum TouchActionType
    {
		Entered,
		Pressed,
		Moved,
		Released,
		Exited,
		Cancelled,
		Move = Moved,
	}
}
