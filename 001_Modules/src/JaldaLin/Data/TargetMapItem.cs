using System;
using System.Drawing;
using Newtonsoft.Json;

namespace JaldaLin
{
    /// <summary>
    /// One target placed on a target map, at a location in map coordinates.
    /// </summary>
    public class TargetMapItem
    {
        public Guid TargetId { get; set; }

        public PointF Location { get; set; }

        [JsonIgnore]
        public bool IsSelected { get; set; }

        public TargetMapItem()
        {
        }

        public TargetMapItem(ITarget target)
        {
            TargetId = target.UniqueId;
        }
    }
}
