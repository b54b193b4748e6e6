using System.Collections.Generic;

namespace JaldaLin
{
    /// <summary>
    /// What a finished broadcast task reports: the lights per version before and after, and the error if any.
    /// </summary>
    public class FirmwareBroadcastResult
    {
        public string Info { get; set; }
        public string ErrorMessage { get; set; }
        public Dictionary<int, int> LightsBefore { get; set; }
        public Dictionary<int, int> LightsAfter { get; set; }
        public DataStopWatch<FirmwareBroadcastState> Watch { get; set; }
    }
}
