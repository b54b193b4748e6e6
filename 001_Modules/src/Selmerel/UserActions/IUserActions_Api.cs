namespace JaldaLin
{
    /// <summary>
    /// The actions the browser remote control's API calls.
    /// </summary>
    public interface IUserActions_Api
    {
        object SelectTarget(int id, string name, int page, int tile);
    }
}
