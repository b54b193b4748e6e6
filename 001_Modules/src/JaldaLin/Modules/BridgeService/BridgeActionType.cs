namespace JaldaLin
{
    public enum BridgeActionType
    {
        BRIDGE_ACTION_NONE,
        BRIDGE_ACTION_CONTEXT,
        EXPAND,
        BLINK,
    }
}
