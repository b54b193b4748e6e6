/*
 * Fills a three-column grid with one clickable tile per target and relays each tile's click as
 * TileClicked. LoadData counts the rows so that OnMeasure can request square cells.
 */
using System;
using System.Collections.Generic;
using JaldaLin;
using Xamarin.Forms;

namespace JaldaLin
{
	public class TargetGrid : Grid
	{
		public event Action<ITarget> TileClicked;

		private const int COLUMNS = 3;
		private int _rows;

		public void LoadData(IEnumerable<ITarget> targets, bool flag = false) // flag: the second argument the live callers pass; the first commit has no use for it
		{
			Children.Clear();

			_rows = 0;

			var col = 0;
			var row = 0;
			var count = 0;
			foreach (var target in targets)
			{
				if (col == 0)
				{
					_rows++;
				}

				var tile = new TargetGridTile(target, TileClickedHandler);
				Children.Add(tile, col, row);
				count++;
				col++;

				// After every third tile the next row starts. For example, 7 targets land in rows
				// 0 to 2 with _rows = 3, and an empty list leaves _rows at 0.
				if ((count % COLUMNS) == 0)
				{
					row++;
					col = 0;
				}
			}
		}



		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var s = base.OnMeasure(widthConstraint, heightConstraint);
			var width = s.Request.Width;
			// Height is the cell width times the row count, so 300 wide with 3 rows gives 900.
			var height = (width / COLUMNS) * _rows;

			return new SizeRequest(new Size()
			{
				Width = width,
				Height = height
			});
		}

		private void TileClickedHandler(ITarget target)
		{
			TileClicked?.Invoke(target);
		}
	}
}
