namespace JaldaLin.Messages
{
    /// <summary>
    /// Sent when the program shown in the editor was replaced.
    /// </summary>
    public class ProgramForEditorChanged
    {
    }
}
