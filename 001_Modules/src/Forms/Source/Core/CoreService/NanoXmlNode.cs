using System.Collections.Generic;

namespace JaldaLin
{
    /// <summary>One element of a reply: its tag, its text and its child elements.</summary>
    public class NanoXmlNode : NanoXmlBase
    {
        public string Tag { get; set; }
        public string Value { get; set; }
        public List<NanoXmlNode> Children { get; } = new List<NanoXmlNode>();
    }
}
