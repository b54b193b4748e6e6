namespace JaldaLin
{
    /// <summary>
    /// Values of a program's Strobe and Flash parameters.
    /// </summary>
    public static class SyncMode
    {
        public const int None = 0;
    }
}
