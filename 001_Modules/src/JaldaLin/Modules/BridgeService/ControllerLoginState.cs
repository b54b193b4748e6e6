namespace JaldaLin
{
    public enum ControllerLoginState
    {
        Initial,
        RequestingAppKey,
        RequestingApiKey,
        RequestingPin,
        Success,
        Failure
    }
}
