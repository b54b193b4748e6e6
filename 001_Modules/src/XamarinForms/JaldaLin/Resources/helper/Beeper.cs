/*
 * Plays a bundled sound through the resolved INativeService; DevBeep plays it only in developer
 * mode.
 */
namespace JaldaLin
{
    public static class Beeper
    {
        public static void Beep() => SelmerelContainer.Current.Resolve<INativeService>().PlaySound(ResourceHelper.GetResourceStream("sound1.mp3"));

        public static void DevBeep()
        {
            if (!SystemInfo.Current.DeveloperMode) 
                return;
            Beep();
        }
    }
}
