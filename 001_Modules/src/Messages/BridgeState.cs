namespace JaldaLin.Messages
{
    /// <summary>
    /// Sent by BridgeService when the current bridge connects, disconnects or the bridge list changes.
    /// </summary>
    public class BridgeState
    {
    }
}
