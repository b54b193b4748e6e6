namespace JaldaLin
{
    // The timings of the light firmware updater, in milliseconds, as they run on a phone.
    public static class X
    {
        public static int Value(int milliseconds)
        {
            return milliseconds;
        }
    }
}
