namespace JaldaLin
{
    public enum AppMode
    {
        Default = 0,
        Player = 1,
        Tool = 2
    }
}
