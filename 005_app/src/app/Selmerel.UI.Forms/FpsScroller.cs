/*
 * A float scroller that renders each item with PwmData.FormatFps.
 */
namespace JaldaLin
{
    class FpsScroller : FloatScroller
    {
        protected override string FormatString(float value)
        {
            return PwmData.FormatFps(value);
        }
    }
}
