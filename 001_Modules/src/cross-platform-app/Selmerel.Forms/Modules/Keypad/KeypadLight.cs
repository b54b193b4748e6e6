namespace JaldaLin.Keypad
{
    public class KeypadLight
    {
        public long SelmerelLightUuid { get; set; }
        public int[] SetAddr { get; set; }
        public int FixtureNumber { get; set; }
        public State State { get; set; }
    }
}
