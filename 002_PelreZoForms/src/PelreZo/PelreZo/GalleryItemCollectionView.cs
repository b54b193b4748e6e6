/*
 * A CollectionView that carries its own command for scrolling back to the first item, set in the
 * constructor so it can be handed to other code through the bindable property.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace PelreZo
{
	public class GalleryItemCollectionView : CollectionView
	{
		public static readonly BindableProperty ScrollToStartCommandProperty = BindableProperty.Create(
   			propertyName: "ScrollToStartCommand",
   			returnType: typeof(ICommand),
   			declaringType: typeof(GalleryItemCollectionView));
		public ICommand ScrollToStartCommand
		{
			get => (ICommand)GetValue(ScrollToStartCommandProperty);
			set
			{
				if (Equals(ScrollToStartCommand, value))
					return;

				SetValue(ScrollToStartCommandProperty, value);
				OnPropertyChanged(nameof(ScrollToStartCommand));
			}
		}

		public GalleryItemCollectionView()
		{
			// MakeVisible scrolls only as far as needed to show item 0.
			ScrollToStartCommand = new Command(() => ScrollTo(0, position: ScrollToPosition.MakeVisible));
		}
	}
}
