namespace JaldaLin
{
    public enum FirmwareBroadcastState
    {
        None,
        Starting,
        Loop,
        StateLoop,
        Before,
        Rebooting,
        WaitForReboot,
        After
    }
}
