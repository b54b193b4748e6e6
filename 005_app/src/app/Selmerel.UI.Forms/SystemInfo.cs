namespace JaldaLin
{
    /// <summary>
    /// What the app knows of the phone and of itself, through the registered ISystemInfo.
    /// </summary>
    public static class SystemInfo
    {
        public static ISystemInfo Current => SelmerelContainer.Current.Resolve<ISystemInfo>();
    }
}
