namespace JaldaLin
{
    // The common base of the app's static helper classes (LightHelper, LogStrobeHelper, ...).
    public class Helper
    {
    }
}
