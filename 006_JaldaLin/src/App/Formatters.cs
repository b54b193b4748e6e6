/*
 * Formats an int for display and shows ∞ in place of zero only when shouldMask is true, so (0,
 * false) gives "0".
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public static class Formatters
    {
        public static string InfinityFormatter(int value, bool shouldMask)
        {
            if (shouldMask && value == 0)
            {
                return "∞";
            }
            return value.ToString();
        }
    }
}
