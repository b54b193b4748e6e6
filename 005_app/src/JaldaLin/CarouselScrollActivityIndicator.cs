/*
 * Shows a row of equal-width boxes, one per page, at the bottom of its container, with the
 * selected page in the accent colour and the rest dark gray. UpdatePageCount adds or removes boxes
 * at the end until the count matches, and SelectPageBox recolours them.
 */
using System.Linq;
using System;

namespace JaldaLin
{
	public class CarouselScrollActivityIndicator : Xamarin.Forms.Grid
	{
		public CarouselScrollActivityIndicator()
		{
			Opacity = 0;
			InputTransparent = true;

			Margin = SelmerelSizes.Spacing;
			ColumnSpacing = SelmerelSizes.Spacing;
			HeightRequest = SelmerelSizes.Spacing;

			VerticalOptions = Xamarin.Forms.LayoutOptions.End;
			HorizontalOptions = Xamarin.Forms.LayoutOptions.Fill;

			ColumnDefinitions = new Xamarin.Forms.ColumnDefinitionCollection();
		}

		public void AddPage()
		{
			// Each box goes into a new star column at the old child count, which keeps columns and
			// children paired one to one.
			ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Star });

			Children.Add(new Xamarin.Forms.BoxView
			{
				BackgroundColor = SelmerelColors.DarkGrayColor
			}, Children.Count, 0);
		}

		public void RemovePage()
		{
			if (!Children.Any()) return;

			Children.RemoveAt(Children.Count - 1);
			ColumnDefinitions.RemoveAt(ColumnDefinitions.Count - 1);
		}

		public void UpdatePageCount(int pageCount)
		{
			if (ColumnDefinitions.Count == pageCount) return;

			// For example, 5 boxes and pageCount 3 give a difference of -2, which removes the last
			// two boxes.
			var difference = pageCount - ColumnDefinitions.Count;
			for (var i = 0; i < Math.Abs(difference); i++)
			{
				if (difference > 0)
					AddPage();
				else
					RemovePage();
			}
		}

		public void SelectPageBox(int page)
		{
			if (page < 0 || page > Children.Count()-1)
			{
				return;
			}

			// Every box that is not dark gray is reset before the chosen one is highlighted; an
			// out-of-range page leaves all colours unchanged.
			var notCurrentBoxes = Children.ToList().Where(x => x.BackgroundColor != SelmerelColors.DarkGrayColor).ToList();
			foreach(var box in notCurrentBoxes)
			{
				box.BackgroundColor = SelmerelColors.DarkGrayColor;
			}

			Children[page].BackgroundColor = SelmerelColors.AccentColor;
		}
	}
}
