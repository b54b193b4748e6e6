namespace JaldaLin
{
    /// <summary>
    /// A page of the app that SelmerelNavigation pushes and shows popups on.
    /// </summary>
    public interface ISelmerelPage
    {
    }
}
