namespace JaldaLin
{
    // Message: the user tapped a bridge (default action, its context menu, expand, blink).
    public class BridgeAction
    {
        public BridgeAction(Bridge bridge, BridgeActionType action)
        {
            Bridge = bridge;
            Action = action;
        }

        public Bridge Bridge { get; }
        public BridgeActionType Action { get; }

        public override string ToString()
        {
            return $"[Action:{Action}, Bridge:{Bridge}]";
        }
    }
}
