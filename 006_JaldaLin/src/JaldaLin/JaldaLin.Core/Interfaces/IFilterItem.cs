/*
 * A filter entry with an int Value and a settable Selected state.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public interface IFilterItem
    {
        int Value { get; }
        bool Selected { get; set; }
    }
}
