namespace JaldaLin
{
    /// <summary>
    /// Base property for all tiles grid pages.
    /// </summary>
    public interface ITileGridPage
    {
        int Id { get; set; }

        /// <summary>
        /// Position is stored apart from Id.
        /// </summary>
        int Position { get; set; }

        string Name { get; set; }

        bool RestoreEnabled { get; set; }
    }
}
