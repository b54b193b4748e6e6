namespace JaldaLin
{
    /// <summary>
    /// Program parameters that a selective mask can leave out, as the editor elements name them.
    /// </summary>
    public static class Mask
    {
        public const int Crossfade = ProgramSelectiveMask.FADE;
    }
}
