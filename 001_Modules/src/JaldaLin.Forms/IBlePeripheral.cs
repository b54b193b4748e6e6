namespace JaldaLin
{
    // A peer phone found over LE (AppInstanceBle.Peripheral).
    public interface IBlePeripheral
    {
    }
}
