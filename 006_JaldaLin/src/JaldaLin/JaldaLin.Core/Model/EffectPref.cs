/*
 * Effect preference codes in two groups: strobe values 2 and 3, and speed values 0-3. The two
 * groups overlap numerically, so a code alone does not tell which group it belongs to.
 */
namespace JaldaLin
{
	public static class EffectPref
	{
		public const int STROBE_LOCK					=	2;
		public const int STROBE_NEUTRAL					=	3;

		public const int SPEED_SHOW_COMPLETELY			=	0;
		public const int SPEED_ONLY_FADE_IN				=	1;
		public const int SPEED_HIDE_COMPLETELY			=	2;
		public const int SPEED_NO_FADE					=	3;
	}
}
