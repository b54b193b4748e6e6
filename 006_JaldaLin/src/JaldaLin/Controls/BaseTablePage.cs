/*
 * A page whose content is a grid holding one TableView. When it appears, an empty page title is
 * filled from the table root's title.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public class BaseTablePage : BasePage
	{
		public readonly TableView Table;

		public BaseTablePage()
		{
			Table = new TableView();
			var layout = new Grid();
			layout.Children.Add(Table);
			Content = layout;
		}

		public TableRoot Root
		{
			get { return Table.Root; }
			set { Table.Root = value; }
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (string.IsNullOrEmpty(Title))
			{
				Title = Root?.Title;
			}
		}
	}
}
