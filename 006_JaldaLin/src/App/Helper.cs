namespace JaldaLin
{
    /// <summary>
    /// Common base of the app's helper classes (LogStrobeHelper, LightHelper, ...); they add only their own members.
    /// </summary>
    public class Helper
    {
    }
}
