/*
 * Scrollable filter page with four FilterRows stacked in order: a header, then Sort, then a second
 * header followed by Products, Targets and Other. The rows are exposed so a controller can fill
 * them.
 */
using JaldaLin.Resx;

namespace JaldaLin {
	public class LightFilterLayout : FilterLayout {

		public FilterRow Sort { get; }
		public FilterRow Products { get; }
		public FilterRow Targets { get; }
		public FilterRow Other { get; }

		public LightFilterLayout() {
			Sort = new FilterRow();
			Products = new FilterRow();
			Targets = new FilterRow();
			Other = new FilterRow();

			var stack = new FilterStackLayout();
			stack
				.AddHeader(Localization.Current.lights_sort_header)
				.AddRow(Sort)
				.AddHeader(Localization.Current.lights_filter_header)
				.AddRow(Products)
				.AddRow(Targets)
				.AddRow(Other);

			Content = stack;
		}
	}
}
