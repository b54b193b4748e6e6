namespace JaldaLin
{
    public enum BridgeConnectSource
    {
        User,
        Reconnector,
    }
}
