/*
 * A color selector sheet that can also be told to Update.
 */
namespace JaldaLin
{
	public interface IEditableSheet : IColorSelectorSheet
	{
		void Update();
	}
}
