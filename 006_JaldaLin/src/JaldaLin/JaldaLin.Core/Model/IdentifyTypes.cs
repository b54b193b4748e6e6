/*
 * Identify modes as int codes; SIREN is 4, not 3, so 1, 2 and 4 do not overlap bitwise.
 */
namespace JaldaLin
{
    public static class IdentifyTypes
    {
		public const int NONE                           = 0;
		public const int FLASHING                       = 1;
		public const int CONSTANT                       = 2;
		public const int SIREN                          = 4;
	}
}
