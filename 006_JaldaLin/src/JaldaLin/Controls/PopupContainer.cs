/*
 * A full-area overlay made of a translucent background and a centred dark frame that hosts the
 * popup content. Show and Close pass the appearing and disappearing calls to a hosted BasePopup,
 * and Close then removes the overlay from its parent layout. Unless the content is modal, a tap on
 * the background closes it with a Cancel result.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;

namespace JaldaLin
{
	public class PopupContainer : Grid
	{
		private readonly BoxView _background;

		private readonly ContentView _frame;
		public View Content
		{
			get { return _frame.Content; }
			set { _frame.Content = value; }
		}

		private const int MaxWidth = 350;

		private const int MinMargin = 20;

		public PopupContainer(bool isModalContent = false)
		{
			_background = new BoxView
			{
				Color = Color.FromUint(0xA0000000)
			};
			Children.Add(_background);

			_frame = new ContentView
			{
				BackgroundColor = Color.FromUint(0xFF333333),
				Margin = new Thickness(20, 0),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			// The frame width is at most 350 and leaves 20 on each side. For a screen width of
			// 400: min(360, 350) = 350, and the margin is max(25, 20) = 25.
			var width = Math.Min(App.Sizes.ScreenWidth - MinMargin * 2, MaxWidth);
			width = Math.Max(App.Sizes.RelativeSize, width);
			var margin = Math.Max((App.Sizes.ScreenWidth - width) / 2, MinMargin);
			_frame.Margin = new Thickness(margin, 0);

			Children.Add(_frame);

			if (!isModalContent)
			{
				var tapGestureRecognizer = new TapGestureRecognizer();
				tapGestureRecognizer.Tapped += (a, b) => Close(true);
				_background.GestureRecognizers.Add(tapGestureRecognizer);
			}
		}

		public void Show()
		{
			if (_frame.Content is BasePopup popup)
			{
				popup.OnAppearing();
			}
		}

		public void Close(bool fromUser = false)
		{
			if (_frame.Content is BasePopup popup)
			{
				if (fromUser)
				{
					// Cancel is set before OnDisappearing completes the Show task, so the caller
					// receives Cancel.
					popup.SetPopupResult(PopupResult.Cancel);
				}
				popup.OnDisappearing();
			}
			// The overlay is removed only when its parent is a Layout<View>.
			if (Parent is Layout<View> parent)
			{
				parent.Children.Remove(this);
			}
		}
	}
}
