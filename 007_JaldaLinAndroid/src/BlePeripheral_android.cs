namespace JaldaLin
{
    /// <summary>A peer phone found over LE (pass-on control); IBlePeripheral asks nothing of it yet.</summary>
    public class BlePeripheral_android : IBlePeripheral
    {
    }
}
