namespace JaldaLin
{
    /// <summary>
    /// Represents the fan behavior when the light is driven by DMX (param 28: 0 off, 1 on).
    /// </summary>
    public enum DmxFan : int
    {
        Updating = -3,
        NOT_SET = -2,
        NoChange = NOT_SET,
        None = -1,
        Off = 0,
        On = 1,
        Yes = On,
        Active = On,
    }
}
