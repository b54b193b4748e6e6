namespace JaldaLin
{
    // The master brightness kept between runs (MasterBrightnessPref, DataService.RefreshTargetObserver).
    public static partial class SelmerelPref
    {
        public static float MasterBrightness
        {
            get => Pref.Get("sp_master_brightness", 1f);
            set => Pref.Set("sp_master_brightness", value);
        }
    }
}
