namespace JaldaLin.Messages
{
    /// <summary>
    /// Sent when the targets, programs or lights changed in the database: the shown elements reload their data.
    /// </summary>
    public class ReloadData
    {
    }
}
