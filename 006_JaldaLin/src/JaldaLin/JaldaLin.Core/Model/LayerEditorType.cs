/*
 * Layer editor kinds, with None as zero.
 */
namespace JaldaLin
{
	public enum LayerEditorType
	{
		None = 0,
		Effect,
		Geometry,
		ColorEditor
	}
}
