namespace JaldaLin
{
    /// <summary>
    /// The tile grid of the programs and targets pages: 12 tiles a page, 24 with small tiles.
    /// </summary>
    public class GridConfiguration
    {
        public static GridConfiguration Programs { get; } = new GridConfiguration();

        public static GridConfiguration Targets { get; } = new GridConfiguration();

        public static bool SmallTiles { get; private set; }

        public static void SetSmallTiles(bool smallTiles)
        {
            SmallTiles = smallTiles;
        }

        public bool Landscape { get; set; }

        public int CellsCount => SmallTiles ? 24 : 12;

        public int Columns => Landscape ? CellsCount / Shorter : Shorter;

        public int Rows => Landscape ? Shorter : CellsCount / Shorter;

        private int Shorter => SmallTiles ? 4 : 3;
    }
}
