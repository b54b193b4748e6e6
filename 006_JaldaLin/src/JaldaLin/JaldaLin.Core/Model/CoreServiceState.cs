/*
 * Core service states from Offline (0) through Online (3).
 */
namespace JaldaLin
{
    public enum CoreServiceState
    {
		Offline,
        Initializing,
        VersionReceived,
        Online
    }
}
