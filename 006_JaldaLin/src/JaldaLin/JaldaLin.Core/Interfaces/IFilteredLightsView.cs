/*
 * A lights view that refreshes and can add or remove filter bar views.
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
}
