/*
 * An image that loads a named resource through ResourceHelper only when the name changes or no
 * source is set, and ignores empty names.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelImage : Image
    {
        string _prevName;

        public void SetImage(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;

            if (_prevName != name || Source == null)
            {
                _prevName = name;
                Source = ResourceHelper.GetImageSource(name);
            }
        }
    }
}
