namespace JaldaLin
{
    /// <summary>
    /// The light's power scheme (param 55) for a runtime in hours: 0 up to 12 h, 1 up to 8 h, 2 up to 5 h.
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

        public static float ToRuntime(int scheme)
        {
            return scheme == 1 ? 8f : scheme == 2 ? 5f : 12f;
        }
    }
}
