/*
 * Identify color codes 0-8 as int constants. WHITE is 0, so a default int selects white.
 */
namespace JaldaLin
{
	public static class IdentifyColors
	{
		public const int WHITE                           = 0;
		public const int RED                             = 1;
		public const int GREEN                           = 2;
		public const int BLUE                            = 3;
		public const int CYAN                            = 4;
		public const int MAGENTA                         = 5;
		public const int YELLOW                          = 6;
		public const int BLACK                           = 7;
		public const int VIOLET							 = 8;
	}
}
