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
    }
}
