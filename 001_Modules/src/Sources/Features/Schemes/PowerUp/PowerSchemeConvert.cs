namespace JaldaLin
{
    /// <summary>
    /// The light's power scheme (param 55) for a runtime in hours: 2 up to 5 h, 1 up to 8 h, else 0.
    /// </summary>
    public static class PowerSchemeConvert
    {
        public static int FromRuntime(double runtime)
        {
            if (runtime <= 5)
            {
                return 2;
            }
            if (runtime <= 8)
            {
                return 1;
            }
            return 0;
        }
    }
}
