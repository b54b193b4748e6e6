/*
 * Global flag; when true, ScanPage adds a button that opens the debug actions.
 */
namespace JalreZo
{
	public static class Arena
	{
        public static bool Debug;
    }
}
