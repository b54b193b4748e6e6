namespace JaldaLin
{
    /// <summary>
    /// A popup that SelmerelNavigation shows on the top page and closes.
    /// </summary>
    public interface IPopup
    {
    }
}
