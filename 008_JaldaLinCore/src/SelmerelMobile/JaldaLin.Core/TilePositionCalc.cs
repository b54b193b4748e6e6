using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    /// <summary>
    /// A tile's stored Position holds its page and its place on that page.
    /// </summary>
    public static class TilePositionCalc
    {
        private const int PAGE_FACTOR = 1000;

        public static int GetPosition(int page, int positionOnPage)
        {
            return page * PAGE_FACTOR + positionOnPage;
        }

        public static int GetPage(int position)
        {
            return position / PAGE_FACTOR;
        }

        public static int GetPositionOnPage(int position)
        {
            return position % PAGE_FACTOR;
        }

        public static int GetTilePosition(int page, int pagePosition, int cellsCount)
        {
            return page * cellsCount + pagePosition;
        }

        /// <summary>
        /// Frees the cell at fromPosition on fromPage: the tiles from there up to the next free cell move one cell on.
        /// </summary>
        public static void ArrangeItems(IEnumerable<ITileItem> items, int fromPosition, int fromPage, int lastPage, int cellsCount)
        {
            var byPosition = items.GroupBy(i => i.TilePosition).ToDictionary(g => g.Key, g => g.First());
            var chain = new List<ITileItem>();
            for (var position = GetTilePosition(fromPage, fromPosition, cellsCount); byPosition.TryGetValue(position, out var item); position++)
            {
                chain.Add(item);
            }

            foreach (var item in chain)
            {
                item.TilePosition++;
            }
        }

        /// <summary>
        /// Where a tile thrown to the next or previous page lands: the first free cell there, or a new page put in
        /// between when that page is full (newPage is called then).
        /// </summary>
        public static int GetThrownTilePosition(IEnumerable<ITileItem> items, bool next, int nextPageIndex, int prevPageIndex, int lastPageIndex, int cellsCount, Action newPage = null)
        {
            var page = next ? nextPageIndex : prevPageIndex;
            var used = items.Where(i => i.Page == page).Select(i => i.PagePosition).ToList();
            for (var i = 0; i < cellsCount; i++)
            {
                if (!used.Contains(i))
                {
                    return GetTilePosition(page, i, cellsCount);
                }
            }

            var insertedPage = next ? nextPageIndex : prevPageIndex + 1;
            foreach (var item in items.Where(i => i.Page >= insertedPage))
            {
                item.TilePosition += cellsCount;
            }

            newPage?.Invoke();
            return GetTilePosition(insertedPage, 0, cellsCount);
        }
    }
}
