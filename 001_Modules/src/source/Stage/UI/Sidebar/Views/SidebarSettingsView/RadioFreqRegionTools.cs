using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>
    /// The radio frequency region: its name, and the region popup that sets it.
    /// </summary>
    public static class RadioFreqRegionTools
    {
        private const string TAG = "RadioFreqRegionTools";

        public static string GetRegionName(RadioFreqRegion region)
        {
            return RfRegionPopup.RegionToString(region);
        }

        /// <summary>
        /// Shows the region popup; DONE when a new region was set.
        /// </summary>
        public static async Task<PopupResult> ShowPopup()
        {
            var result = await SelmerelNavigation.Current.ShowPopup(new RfRegionPopup());
            Logger.Info(TAG, $"result:{result}, region:{SelmerelPref.sp_rf_region}");
            return result == PopupResult.OK ? PopupResult.DONE : result;
        }
    }
}
