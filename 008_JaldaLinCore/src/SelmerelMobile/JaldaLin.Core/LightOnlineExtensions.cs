namespace JaldaLin
{
    // A light is online while the current bridge has heard from it (DataService sets UpdatedAt to 0 when not).
    public static class LightOnlineExtensions
    {
        public static bool IsOnline(this ILight light)
        {
            return light.UpdatedAt != 0;
        }
    }
}
