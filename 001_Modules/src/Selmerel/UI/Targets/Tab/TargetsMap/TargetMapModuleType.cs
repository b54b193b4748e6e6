namespace JaldaLin
{
    /// <summary>
    /// The parts drawn for a target on a map, left to right; a tap on one of them does its job.
    /// </summary>
    public enum TargetMapModuleType
    {
        None,
        Target,
        Program,
        Brightness,
        Identify,
        EditProgram,
        Manage,
    }
}
