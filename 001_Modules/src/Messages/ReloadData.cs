namespace JaldaLin.Messages
{
    /// <summary>
    /// Sent when the shown data changed underneath the UI (lights deleted, region or extras changed): views reload.
    /// </summary>
    public class ReloadData
    {
    }
}
