namespace JaldaLin
{
    public enum ControllerType
    {
        Physical,
        Bridge,
        Ownership,
        Classic = Physical,
        LE = Bridge,
    }
}
