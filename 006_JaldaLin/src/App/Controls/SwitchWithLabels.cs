/*
 * Places a label and a switch in one row; the star column gives the label whatever width the
 * auto-sized switch column leaves. Both parts are exposed to callers.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public class SwitchWithLabel : Grid
	{

		public SidebarDescriptionLabel Label { get; }
		public SelmerelSwitch Switch { get; }


		public SwitchWithLabel(string text, bool toggled = false)
		{
			ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });


			Label = new SidebarDescriptionLabel
			{
				Text = text
			};

			Switch = new SelmerelSwitch
			{
				IsToggled = toggled
			};

			Children.Add(Label, 0, 0);
			Children.Add(Switch, 1, 0);

		}


	}
}
