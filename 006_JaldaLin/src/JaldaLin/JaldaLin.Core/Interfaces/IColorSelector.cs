/*
 * A color selector tied to an editor, exposing the selected color in two types.
 */
namespace JaldaLin
{
	public interface IColorSelector
	{
		IEditor Editor { get; }
		TrueColor SelectedTrueColor { get; }
		IColor SelectedColor { get; set; }

		bool CanUpdateColor();
		void UpdateColor();
		void SelectColor(IColor color);
	}
}
