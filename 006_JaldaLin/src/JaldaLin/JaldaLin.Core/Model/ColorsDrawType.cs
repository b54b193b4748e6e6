/*
 * Color drawing styles with explicit codes 0-4, so reordering the members keeps their values.
 */
namespace JaldaLin
{
	public enum ColorsDrawType
	{
		Vertical	=	0,
		Skew		=	1,
		Gradient	=	2,
		SkewGradient=	3,
		RandomGradient=	4,
	}
}
