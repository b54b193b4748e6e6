namespace JaldaLin
{
    public enum LightsObserverMode
    {
        No,
        Idle,
        UI,
        YesNo,
        YesManyLights,
        BatchUpdateInProgress,
        RebootInProgress
    }
}
