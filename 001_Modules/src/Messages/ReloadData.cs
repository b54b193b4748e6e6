namespace JaldaLin.Messages
{
    /// <summary>
    /// Sent when lights, targets or programs changed, so the open screens load their data again.
    /// </summary>
    public class ReloadData
    {
    }
}
