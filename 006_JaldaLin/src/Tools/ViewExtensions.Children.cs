using Xamarin.Forms;

namespace JaldaLin
{
    public static partial class ViewExtensions
    {
        /// <summary>
        /// Adds a view to the grid's children in the given column and row.
        /// </summary>
        public static Grid Children_Add(this Grid grid, View view, int column, int row)
        {
            grid.Children.Add(view, column, row);
            return grid;
        }

        /// <summary>
        /// Adds a view to the grid's children (column 0, row 0 unless set on the view).
        /// </summary>
        public static void Children_Add(this Grid grid, View view)
        {
            grid.Children.Add(view);
        }
    }
}
