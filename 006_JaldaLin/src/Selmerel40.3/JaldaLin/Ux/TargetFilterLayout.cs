/*
 * Stacks a sort header and row and a filter header and type row as the view's content. The model
 * row is created here but appears only once AddRow is called with it, which appends it below the
 * type row. ItemSize is taken from App.Sizes.FilterBarSize.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public class TargetFilterLayout : FilterLayout
	{
		private FilterStackLayout _stack;

		public FilterRow Sort { get; }

		public FilterRow Types { get; }

		public FilterRow Models { get; }

		public TargetFilterLayout()
		{
			Sort = new FilterRow();
			Types = new FilterRow();
			Models = new FilterRow();

			_stack = new FilterStackLayout();
			_stack.AddHeader(Localization.Current.lights_sort_header)
				.AddRow(Sort)
				.AddHeader(Localization.Current.lights_filter_header)
				.AddRow(Types);

			Content = _stack;
		}

		public void AddRow(FilterRow row)
		{
			_stack.AddRow(row);
		}

		public readonly double ItemSize = App.Sizes.FilterBarSize;
	}
}
