/*
 * Describes one device model: an id, a code and a name joined from a flat label list, plus pixel
 * counts and feature flags set through object initializers.
 */
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public class DmxModel
    {
        public int Id { get; }
        public string Name { get; }
        public string Code { get; }

        public int PixelCountAll { get; set; } = 0;
        public int PixelCountQuarter { get; set; } = 0;
        public int PixelCountHalf { get; set; } = 0;
        public bool HasTalkback { get; set; } = false;
        public bool HasXLR { get; set; } = false;
        public bool HasFan { get; set; } = false;

        public DmxModel(int id, string[] labels)
        {
            Id = id;
            // Even positions in labels are codes and odd positions are names.
            var codeList = labels.Where((x, i) => i % 2 == 0);
            var nameList = labels.Where((x, i) => i % 2 != 0);
            Code = Join(codeList);
            Name = Join(nameList);
        }

        private static string Join(IEnumerable<string> parts)
        {
            // Five or fewer parts join with " / ", and six or more with a bare "/".
            return string.Join(parts.Count() > 5 ? "/" : " / ", parts);
        }
    }
}
