/*
 * Bin mode states; each Supported, Activating and Activated state has a Correct variant one value
 * higher.
 */
namespace JaldaLin
{
    public enum BinModeStates
    {
        Unknown = 0,
        UnSupported = 1,
        Supported = 2,
        SupportedCorrect = 3,
        Activating = 4,
        ActivatingCorrect = 5,
        Activated = 6,
        ActivatedCorrect = 7,
        Deactivated = 8,
    }
}
