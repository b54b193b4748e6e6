/*
 * Numbers channel types implicitly from Empty (0) to Fan (30), with no XML attributes. A member's
 * position is its value, so inserting one shifts every later value.
 */
namespace JaldaLin
{
    /// <summary>
    /// Represents the channel types.
    /// Source: DMX_ChType
    /// </summary>
    public enum DmxChannel : int
    {
        Empty,
        Red,
        Green,
        Blue,
        Amber,
        White,
        Dimmer,
        CCT,
        Brightness,
        IndexColor,
        Program,
        Speed,
        Fade,
        Direction,
        Size,
        Offset,
        RestartProgram,
        Strobe,
        Green_Magenta_Point,
        Crossfade,
        Hue,
        Saturation,
        Dimmer16_Hi,
        Dimmer16_Lo,
        Hue16_Hi,
        Hue16_Lo,
        X_Hi,
        X_Lo,
        Y_Hi,
        Y_Lo,
        Fan,
    }
}
