/*
 * Visible only inside this assembly; None is zero.
 */
namespace JaldaLin
{
	internal enum LayerTouchType
	{
		None = 0,
		StartEdit,
		LengthEdit
	}
}
