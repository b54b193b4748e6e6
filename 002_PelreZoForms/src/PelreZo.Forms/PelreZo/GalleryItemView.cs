/*
 * A 160-unit-wide black cell that fits the ThumbnailPath of its BindingContext, expected to be a
 * GalleryItem, inside itself. Tapping runs TapCommand with that BindingContext as the parameter,
 * so the command receives the tapped item.
 */
using System.Windows.Input;
using JaldaLin;
using Xamarin.Forms;

namespace PelreZo
{
	public class GalleryItemView : Grid
	{
		public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(
			   propertyName: "TapCommand",
			   returnType: typeof(ICommand),
			   declaringType: typeof(GalleryItemView));
		public ICommand TapCommand
		{
			get => (ICommand)GetValue(TapCommandProperty);
			set
			{
				// Skipping equal values avoids a redundant SetValue and change notification;
				// bindings set the property directly and bypass this setter.
				if (Equals(TapCommand, value))
					return;

				SetValue(TapCommandProperty, value);
				OnPropertyChanged(nameof(TapCommand));
			}
		}

		public GalleryItemView()
		{
		  BackgroundColor = Color.Black;
		  Padding = 0;
		  VerticalOptions = LayoutOptions.FillAndExpand;
		  IsClippedToBounds = true;
		  WidthRequest = 160;
				
		  var image = new Image
		  {
		    BackgroundColor = Color.Black,
		    Aspect = Aspect.AspectFit,
		    VerticalOptions = LayoutOptions.Fill,
		    HorizontalOptions = LayoutOptions.Fill
		  }.Bind(Image.SourceProperty, nameof(GalleryItem.ThumbnailPath));
		  var text = new SelmerelLabel { Text = "item" }.Bind(Label.TextProperty, nameof(GalleryItem.ThumbnailPath));
				Children.Add(image);

		// Both bindings use this view as their source, so they follow later changes to TapCommand
		// and BindingContext.
		var recognizer = new TapGestureRecognizer()
							  .Bind(TapGestureRecognizer.CommandProperty, nameof(TapCommand), source: this)
							  .Bind(TapGestureRecognizer.CommandParameterProperty, nameof(BindableObject.BindingContext), source: this);
				GestureRecognizers.Add(recognizer);
		}
	}
}
