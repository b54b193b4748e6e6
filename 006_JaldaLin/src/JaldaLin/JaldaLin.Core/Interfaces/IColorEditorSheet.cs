/*
 * A color editor sheet whose only action is saving.
 */
namespace JaldaLin
{
	public interface IColorEditorSheet
	{
		void Save();
	}
}
