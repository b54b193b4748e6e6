/*
 * Image names and values for the no-filter (-1) and no-set (0) entries.
 */
namespace JaldaLin
{
    public static class FilterConsts
    {
        public const string NOFILTER_IMAGE = "icon_no_filter.png";
        public const int NOFILTER_VALUE = -1;

        public const string NOSET_IMAGE = "icon_sort_no_set.png";
        public const int NOSET_VALUE = 0;
    }
}
