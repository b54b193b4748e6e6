/*
 * A sheet that refreshes its current color on request.
 */
namespace JaldaLin
{
	public interface IColorSelectorSheet
	{
		void UpdateCurrentColor();
	}
}
