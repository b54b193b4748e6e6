using Xamarin.Forms;

namespace JaldaLin
{
	public class GridSwitchWithLabel : Grid
	{

		public SelmerelLabel Label { get; }
		public SelmerelSwitch Switch { get; }


		public GridSwitchWithLabel(string text, bool toggled = false)
		{
			HeightRequest = App.Sizes.StandardHeight;
			ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(App.Sizes.Spacing) });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(App.Sizes.Spacing) });


			Label = new SelmerelLabel
			{
				Text = text,
				VerticalTextAlignment = TextAlignment.Center
			};
			Label.TextColor = App.Colors.TextColor;

			Switch = new SelmerelSwitch
			{
				IsToggled = toggled
			};

			Children.Add(Label, 1, 0);
			Children.Add(Switch, 2, 0);

		}
	}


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
