/*
 * Named fill styles for drawing colours: vertical, skew and several gradient variants.
 */
namespace JaldaLin
{
    public enum ColorsDrawType
    {
        Vertical,
        Skew,
        Gradient,
        SkewGradient,
        RandomGradient
    }
}
