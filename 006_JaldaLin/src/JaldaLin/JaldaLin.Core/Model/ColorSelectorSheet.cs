/*
 * Names the color selector sheets; ColorWheel is zero, the default.
 */
namespace JaldaLin
{
	public enum ColorSelectorSheet
	{
		ColorWheel,
		FavoritesList,
		IndexColorsList,
		HSIEditor,
		FavoriteColorEditor
	}
}
