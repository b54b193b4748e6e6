namespace JaldaLin
{
    /// <summary>
    /// The targets tab's view mode preference (its enum lives in TargetsTab).
    /// </summary>
    public static partial class SelmerelPref
    {
        internal static TargetsViewMode targets_view
        {
            get => (TargetsViewMode)Pref.Get("targets_view", (int)default(TargetsViewMode));
            set => Pref.Set("targets_view", (int)value);
        }
    }
}
