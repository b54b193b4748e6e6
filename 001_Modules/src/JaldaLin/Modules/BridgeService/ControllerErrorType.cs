namespace JaldaLin
{
    public enum ControllerErrorType
    {
        ConnectFailed,
        ModeChanged,
        HardwareFailed,
        NoSound,
        AdapterOff,
        WifiError,
    }
}
