/*
 * Image-button filter tile that carries an integer Value, with Selected mapped to the button's
 * IsSelected. With a handler, a click passes the tile to it; without one, the button's effects are
 * cleared and no click subscription is made.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin {
	public class ImageFilterItem : SelmerelImageButton, IFilterItem {
		public int Value { get; }

		public bool Selected {
			get => IsSelected;
			set => IsSelected = value;
		}

		private readonly Action<IFilterItem> _clickedHandler;

		public ImageFilterItem(
			string image, 
			int value,
			Action<IFilterItem> clickedHandler = null) {

			Value = value;

			Source = ResourceHelper.GetImageSource(image);

			if (clickedHandler == null) {
				Effects.Clear();
			} else {
				_clickedHandler = clickedHandler;
				Clicked += ImageFilterClickedHandler;
			}
		}

		private void ImageFilterClickedHandler() {
			_clickedHandler?.Invoke(this);
		}
	}
}
