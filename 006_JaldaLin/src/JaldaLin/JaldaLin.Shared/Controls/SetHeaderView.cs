/*
 * A horizontal row with a silver localized name caption and an entry that fills the remaining
 * width. Name and NameMaxLength read and write the entry's text and maximum length directly and
 * keep no state of their own.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public class SetHeaderView : StackLayout
	{
		public string Name
		{
			get { return _name.Text; }
			set { _name.Text = value; }
		}

		public int NameMaxLength
		{
			get { return _name.MaxLength; }
			set { _name.MaxLength = value; }
		}

		private readonly SelmerelEntry _name;

		public SetHeaderView()
		{
			Orientation = StackOrientation.Horizontal;
			Padding = new Thickness(20, 0);

			var nameLabel = new SelmerelLabel
			{
				Text = Localization.Current.general_name,
				TextColor = Color.Silver,
				VerticalTextAlignment = TextAlignment.Center
			};
			Children.Add(nameLabel);

			_name = new SelmerelEntry
			{
				Margin = new Thickness(0, 0, 20, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Children.Add(_name);
		}

	}
}
