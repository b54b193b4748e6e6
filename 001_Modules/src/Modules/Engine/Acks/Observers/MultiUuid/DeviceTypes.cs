namespace JaldaLin
{
    // Kinds of addressed device; a light addressed by its own uuid has the number of TargetTypes.Uuid.
    public enum DeviceTypes
    {
        Special = 200
    }
}
