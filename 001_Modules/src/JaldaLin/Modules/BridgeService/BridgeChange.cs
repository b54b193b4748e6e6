namespace JaldaLin
{
    /// <summary>What changed on a bridge (Bridge.Changed).</summary>
    public enum BridgeChange
    {
        State,
    }
}
