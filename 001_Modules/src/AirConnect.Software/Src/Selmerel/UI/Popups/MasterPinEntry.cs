namespace JaldaLin
{
    // The entry of a light's master PIN: a whole number, empty means no PIN.
    public class MasterPinEntry : SelmerelIntegerEntry
    {
        public MasterPinEntry(int? value = null) : base(min: 0, max: int.MaxValue, value: value)
        {
        }
    }
}
