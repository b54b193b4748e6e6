namespace JaldaLin
{
    /// <summary>
    /// The older base of the core tabs; a CoreTab, so the core page's tab container holds them.
    /// </summary>
    public abstract class BaseTab : CoreTab
    {
    }
}
