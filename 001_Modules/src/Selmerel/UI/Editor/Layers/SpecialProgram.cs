namespace JaldaLin
{
    /// <summary>
    /// Effect ids of programs that are no plain effect: the live (multi-layer) program of the editor.
    /// </summary>
    public enum SpecialProgram
    {
        System_LiveProgram = 999,
    }
}
