using System;

namespace JaldaLin.Keypad
{
    public class KeypadTarget
    {
        public Guid SelmerelTargetId { get; set; }
        public int Address { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public int SetSize { get; set; }
        public bool IsIdentifyActive { get; set; }
        public int ProdId { get; set; }
    }
}
