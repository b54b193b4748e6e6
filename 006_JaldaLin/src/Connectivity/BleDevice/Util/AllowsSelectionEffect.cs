/*
 * A routing effect that Xamarin.Forms resolves through the effect id
 * "JaldaLin.AllowsSelectionEffect".
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class AllowsSelectionEffect : RoutingEffect
    {
        public AllowsSelectionEffect()
            : base("JaldaLin.AllowsSelectionEffect")
        {
        }

    }
}
