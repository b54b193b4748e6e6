/*
 * Converts TrueColor and ColorData values to Xamarin.Forms colors through their packed sRGB value.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public static class TrueColorFactoryX
    {
        public static Color ToColor(TrueColor trueColor)
        {
            // Color.FromUint reads the value as 0xAARRGGBB, so GetSRGBUInt must pack its channels
            // in that order.
            return Xamarin.Forms.Color.FromUint(trueColor.GetSRGBUInt());
        }

        public static Color FromColorDataToColor(ColorData data)
        {
            return ToColor(TrueColorFactory.FromColorData(data));
        }
    }
}
