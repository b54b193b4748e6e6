/*
 * Label that aligns its text to the end of its width.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxValueLabel : SelmerelLabel
    {
        public CrmxValueLabel()
        {
            HorizontalTextAlignment = TextAlignment.End;
        }
    }
    
}
