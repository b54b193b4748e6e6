using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    /// <summary>Acks read from the bridge in one poll.</summary>
    public class AckDataList : List<AckData>
    {
        /// <summary>
        /// The time (ms) the bridge took to gather these acks: the span of their timestamps (0 = no change).
        /// </summary>
        public int GetBridgeObserverTime()
        {
            var times = this.Where(a => a.timestamp > 1).Select(a => a.timestamp).ToList();
            return times.Any() ? (int)(times.Max() - times.Min()) : 0;
        }
    }
}
