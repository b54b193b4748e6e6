using System.Linq;
using System.Xml.Linq;

namespace JaldaLin
{
    /// <summary>A reply document of the bridge: "&lt;?xml ...?&gt;&lt;reply&gt;&lt;s1002&gt;V5.8.1.U&lt;/s1002&gt;...&lt;/reply&gt;".</summary>
    public class NanoXmlDocument : NanoXmlBase
    {
        public NanoXmlDocument(string xml, bool trim)
        {
            Root = Read(XDocument.Parse(trim ? xml.Trim() : xml).Root, trim);
        }

        public NanoXmlNode Root { get; }

        private static NanoXmlNode Read(XElement element, bool trim)
        {
            var node = new NanoXmlNode
            {
                Tag = element.Name.LocalName,
                Value = element.HasElements ? null : (trim ? element.Value.Trim() : element.Value)
            };
            node.Children.AddRange(element.Elements().Select(e => Read(e, trim)));
            return node;
        }
    }
}
