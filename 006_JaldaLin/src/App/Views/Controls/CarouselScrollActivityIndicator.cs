/*
 * Draws a bottom row of equal-width boxes, one per carousel page, all gray except the selected
 * one, which fades to the accent color. UpdatePageCount adds or removes boxes at the end to match
 * the count, and SelectPageBox animates the colors. The row starts fully transparent and ignores
 * input.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
	public class CarouselScrollActivityIndicator : Grid
	{
		public CarouselScrollActivityIndicator()
		{
			Opacity = 0;
		    InputTransparent = true;
			Margin = App.Sizes.Spacing;

			ColumnSpacing = App.Sizes.Spacing;
			HeightRequest = App.Sizes.Spacing;

			VerticalOptions = LayoutOptions.End;

			HorizontalOptions = LayoutOptions.Fill;
			ColumnDefinitions = new ColumnDefinitionCollection();
		}

		public void AddPage()
		{
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            
			// The box goes into the column whose index equals the child count, which is the column
			// just added.
			Children.Add(new BoxView { BackgroundColor = App.Colors.DarkGrayColor }, Children.Count, 0);
		}

		public void RemovePage()
		{
			if (!Children.Any()) return;
			Children.RemoveAt(Children.Count - 1);
			ColumnDefinitions.RemoveAt(ColumnDefinitions.Count - 1);
		}

		public void UpdatePageCount(int pageCount)
		{
			if(ColumnDefinitions.Count==pageCount)
                return;

			var count = pageCount - ColumnDefinitions.Count;
			// Adds or removes at the end, e.g. going from 5 to 2 removes three boxes.
			for (var i = 0; i < Math.Abs(count); i++)
			{
				if (count>0)
					AddPage();
				else
					RemovePage();
			}
		}

		public void SelectPageBox(int page)
		{
			if (page<0|| page>Children.Count()-1)
				return;
        		 
			// Only boxes that are not already gray fade back, over 150 ms; out-of-range page
			// numbers were already ignored above.
			foreach (var box in Children.ToList().Where(x=>x.BackgroundColor!=App.Colors.DarkGrayColor))
			{
				box.ColorTo(box.BackgroundColor,App.Colors.DarkGrayColor, color => box.BackgroundColor = color, 150);
			}
			var selectedPageBox = Children[page];
			selectedPageBox.ColorTo(selectedPageBox.BackgroundColor, App.Colors.AccentColor, color => selectedPageBox.BackgroundColor = color, 150);
		}
	}
}
