/*
 * Report item kinds: Image (0) or Database (1).
 */
namespace JaldaLin
{
	public enum ReportItemType
	{
		Image, 
		Database
	}
}
