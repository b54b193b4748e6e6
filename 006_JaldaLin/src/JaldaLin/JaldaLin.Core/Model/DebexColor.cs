/*
 * Named colors numbered from None (0) through Red (6).
 */
namespace JaldaLin
{
    public enum DebexColor
    {
		None = 0,
		DarkOrange,
		Black,
		Purple,
		MediumSeaGreen,
		Green,
		Red
    }
}
