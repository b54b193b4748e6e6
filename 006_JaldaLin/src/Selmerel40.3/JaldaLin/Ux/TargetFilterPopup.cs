/*
 * A modal popup for editing a copy of the shared TargetFilter through a TargetFilterController;
 * Cancel closes without touching the shared filter. OK writes the edited filter into the shared
 * one and then checks for selected targets that are missing from the filtered list. The user may
 * deselect those targets and go on. Otherwise a backup restores the previous filter and the popup
 * stays open.
 */
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
	public class TargetsFilterPopup : SelmerelPopup
	{
		private readonly TargetFilter _filter;
		private readonly TargetFilterController _controller;

		public TargetsFilterPopup()
		{
			_filter = DataService.Instance.TargetFilter;
			IsModal = true;
			Margin = 0;
			_content.Padding = 0;

			var tempFilter = new TargetFilter();
			// The controller edits a copy, so changes reach the shared filter only through OK.
			_filter.CloneTo(tempFilter);

			_controller = new TargetFilterController(tempFilter);

			AddButton(Localization.Current.general_cancel, CancelClickedHandler);
			AddButton(Localization.Current.general_ok, OkClickedHandler);

			Content = _controller.Layout;
			WidthRequest = App.Sizes.MaxPopupWidth;
			Content.HeightRequest = App.Sizes.TargetFilterPopupHeight;
		}

		private async void OkClickedHandler(object sender, System.EventArgs e)
		{
			// Backup of the shared filter, taken before it is overwritten, so that declining the
			// prompt can restore it.
			var tempFilter = new TargetFilter();
			DataService.Instance.TargetFilter.CloneTo(tempFilter);

			_controller.Filter.CloneTo(_filter);

			var selectedTargets = DataService.Instance.GetSelectedTargets();
			var filteredTargets = DataService.Instance.GetFilteredAndSortedTargets().ToList();
			// The selected targets that are missing from the filtered list.
			var selectedFilteredTargets = selectedTargets.Where(x => !filteredTargets.Contains(x));
			if (selectedFilteredTargets.Any())
			{
				if (await App.CurrentPage.DisplayAlert(string.Empty, "Selected targets cannot be filtered out.", "Deselect", "Cancel"))
				{
					foreach (var x in selectedFilteredTargets)
					{
						DataService.Instance.SelectTarget(x);
					}
				}
				else
				{
					// Restores the previous filter and returns without closing.
					tempFilter.CloneTo(DataService.Instance.TargetFilter);
					return;
				}
			}

			// Reached only when no selected target is hidden or after the user chose to deselect
			// them.
			PopupResult = PopupResult.OK;
			Close();
		}

		private void CancelClickedHandler(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
