namespace JaldaLin
{
    public enum SelmerelDeviceIdiom
    {
        Auto,
        Phone,
        Tablet,
        Unknown
    }
}
