// Stands in for Microsoft.AppCenter.Crashes (App Center crash reporting). The code only imports the
// namespace and calls none of its members, so the class is empty.
namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
