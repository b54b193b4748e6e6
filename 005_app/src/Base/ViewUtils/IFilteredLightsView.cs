/*
 * Contracts for a view that shows filterable lights and can refresh its list and add or remove
 * filter bar views, plus filter items carrying a value and a selection flag.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public interface IFilteredLightsView
    {
        void RefreshLights();
        void AddLightsFilterBarLayout(View view);
        void RemoveLightsFilterBarLayout(View view);
    }

    public interface IFilterItem
    {
        int Value { get; }
        bool Selected { get; set; }
    }
}
