using System.Collections.Generic;

namespace JaldaLin.Keypad
{
    public static class KeypadData
    {
        public static List<KeypadLight> Lights { get; set; } = new List<KeypadLight>();
        public static List<KeypadTarget> Targets { get; set; } = new List<KeypadTarget>();
    }
}
