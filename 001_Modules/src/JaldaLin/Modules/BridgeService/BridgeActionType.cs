namespace JaldaLin
{
    public enum BridgeActionType
    {
        BRIDGE_ACTION_NONE,
        BRIDGE_ACTION_CONTEXT,
        // BridgeView's names: the arrow expands the bridge's actions, a tap on the bridge ("Tap to connect") runs its default action
        EXPAND = BRIDGE_ACTION_CONTEXT,
        BLINK = BRIDGE_ACTION_NONE,
    }
}
