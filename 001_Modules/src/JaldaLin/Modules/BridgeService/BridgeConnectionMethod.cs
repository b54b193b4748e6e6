namespace JaldaLin
{
    public enum BridgeConnectionMethod
    {
        None,
        Unknown,
        Ble,
        Wifi,
        COM_PORT,
    }
}
