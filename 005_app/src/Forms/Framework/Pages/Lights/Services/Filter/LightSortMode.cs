namespace Selmerel.Core
{
    // The sort modes of the lights list, as the values of JaldaLin.LightFilter.Sort.
    public static class LightSortMode
    {
        public const int SIGNAL = JaldaLin.LightFilter.SortTypes.DBM;
        public const int DMX_INCREASING = JaldaLin.LightFilter.SortTypes.DMX;
        public const int SETS = JaldaLin.LightFilter.SortTypes.Sets;
        public const int RUNTIME = JaldaLin.LightFilter.SortTypes.Runtime;
        public const int FIRMWARE = 12;
    }
}
