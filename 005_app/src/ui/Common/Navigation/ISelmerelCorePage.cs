namespace JaldaLin
{
    /// <summary>
    /// The core page as SelmerelNavigation reaches it: hints and tab changes.
    /// </summary>
    public interface ISelmerelCorePage
    {
        void ShowHint(Hint hint, object anchor);

        void ShowTab(int index);
    }
}
