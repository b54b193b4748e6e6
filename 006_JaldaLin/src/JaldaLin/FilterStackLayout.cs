/*
 * Vertical stack for the filter page; AddHeader and AddRow return the same instance, so headers
 * and rows can be chained in display order.
 */
using Xamarin.Forms;

namespace JaldaLin {
	public class FilterStackLayout : StackLayout {
		public FilterStackLayout() {
			Spacing = 10;
			Margin = 15;
		}

		public FilterStackLayout AddHeader(string text) {
			Children.Add(new SelmerelLabel {
				Text = text,
				TextColor = Color.White
			});
			return this;
		}

		public FilterStackLayout AddRow(FilterRow row) {
			Children.Add(row);
			return this;
		}
	}
}
