using System.Collections.Generic;

namespace JaldaLin.Keypad
{
    public class KeypadCommand
    {
        public enum Actions
        {
            Clear,
            Select,
            Runtime,
            Store,
            Load,
        }

        public Actions Action { get; set; }
        public List<KeypadLight> Selection { get; } = new List<KeypadLight>();
        public string Name { get; set; }
        public int Value { get; set; }
    }
}
