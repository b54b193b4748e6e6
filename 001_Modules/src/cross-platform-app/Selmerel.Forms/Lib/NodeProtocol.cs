using System;

namespace JaldaLin
{
    /// <summary>The DMX node protocols a bridge receives (s2920); Undefined asks for the current ones.</summary>
    [Flags]
    public enum NodeProtocol
    {
        None = 0,
        ArtNet = 1 << 0,
        SACN = 1 << 1,
        Undefined = 0xFF,
    }
}
