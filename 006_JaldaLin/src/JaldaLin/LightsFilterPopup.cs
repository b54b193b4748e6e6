/*
 * Modal popup that edits a copy of the shared light filter through a LightFilterController. OK
 * copies the edited filter back into the shared one and sets the result to OK. Cancel only closes,
 * which leaves the shared filter as it was.
 */
using System;
using JaldaLin.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin {
	public class LightsFilterPopup : SelmerelPopup {
		private readonly LightFilter _filter;

		private readonly LightFilterController _controller;

		public LightsFilterPopup() {
			_filter = DataService.Instance.LightFilter;
			IsModal = true;
			Margin = new Thickness(0);
			_content.Padding = 0;
			var tempFilter = new LightFilter();
			_filter.CloneTo(tempFilter);
			
			_controller = new LightFilterController(tempFilter);

			AddButton(Localization.Current.general_cancel, CancelClickedHandler);
			AddButton(Localization.Current.general_ok, OkClickedHandler);

			Content = _controller.Layout;

			
			WidthRequest = App.Sizes.MaxPopupWidth;
			Content.HeightRequest = App.Sizes.LightFilterPopupHeight;
		}

		private void OkClickedHandler(object sender, EventArgs e) {
			_controller.Filter.CloneTo(_filter);
			PopupResult = JaldaLin.PopupResult.OK;
            Close();
		}

		private void CancelClickedHandler(object sender, EventArgs e) {
            Close();
		}
	}
}
