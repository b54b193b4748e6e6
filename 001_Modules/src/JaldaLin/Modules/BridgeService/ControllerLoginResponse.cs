namespace JaldaLin
{
    public enum ControllerLoginResponse
    {
        Unknown,
        EnterAppKey,
        EnterApiKey,
        Success,
        Failure
    }
}
