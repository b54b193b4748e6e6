/*
 * A color selector sheet that can sort itself and report whether it is sorted.
 */
namespace JaldaLin
{
    public interface ISortableSheet : IColorSelectorSheet
	{
		bool IsSorted { get; }

		void Sort();
	}
}
