/*
 * A radio group whose buttons show text: each key's string value becomes the label of a
 * TextRadioButton that fills the available width.
 */
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class TextRadioGroup<TKey> : BaseRadioGroupLayout<TKey, string, TextRadioButton>
    {
        protected override TextRadioButton GetButton(TKey key, string value)
        {
            return new TextRadioButton
            {
                Text                = value,
                HorizontalOptions   = LayoutOptions.FillAndExpand,
            };
        }
    }
}
