using System;

namespace JaldaLin
{
    /// <summary>Common part of the small XML reader used for the bridge's replies.</summary>
    public class NanoXmlBase
    {
        /// <summary>The parameter number of a reply tag: "s1002" and "sh1000" give 1002 and 1000.</summary>
        public static int ParseTag(string tag)
        {
            var digits = tag.StartsWith("sh", StringComparison.OrdinalIgnoreCase) ? tag.Substring(2)
                : tag.StartsWith("s", StringComparison.OrdinalIgnoreCase) ? tag.Substring(1) : tag;
            return int.Parse(digits);
        }
    }
}
