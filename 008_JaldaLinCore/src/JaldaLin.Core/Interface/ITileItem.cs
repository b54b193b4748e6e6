namespace JaldaLin
{
    /// <summary>
    /// Interface used by various tiles. Can be a program, 
    /// a target or mobile settings.
    /// Basically each tile type has a struct which contains an
    /// interface and a <see cref="TileType"/>.
    /// </summary>
    public interface ITileItem
    {
        int Position { get; set; }

        int TilePosition { get; set; }

        /// <summary>
        /// PagePosition and Page have no setter; only Position and TilePosition can be assigned.
        /// </summary>
        int PagePosition { get; }

        int Page { get; }

        int Id { get; set; }

        string Name { get; set; }

        bool IsSelected { get; set; }

        bool IsLatched { get; set; }
        /// <summary>
        /// Always returns false.
        /// </summary>
        /// <returns>The flash.</returns>
        bool IsFlash { get; }
    }
}
