using System;
using System.Collections.Generic;

namespace JaldaLin
{
    /// <summary>
    /// A target map: a name, an optional photo background, the targets placed on it and the modules drawn per target.
    /// </summary>
    public class TargetMap
    {
        public string Name { get; set; }

        public TargetMapBackground Background { get; set; }

        public List<TargetMapItem> Items { get; set; } = new List<TargetMapItem>();

        [Newtonsoft.Json.JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)] // the saved list, not the defaults plus the saved
        public List<TargetMapModuleType> Modules { get; set; } = new List<TargetMapModuleType>
        {
            TargetMapModuleType.Target, TargetMapModuleType.Program, TargetMapModuleType.Brightness, TargetMapModuleType.Identify
        };
    }
}
