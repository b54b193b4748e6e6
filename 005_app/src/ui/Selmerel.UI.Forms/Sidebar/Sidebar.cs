/*
 * A side panel shown over a parent Grid, with a dimming box behind it that hides the panel when
 * tapped. Show creates the dimming box on first use, stretches both over the grid's rows and
 * columns, raises them above other children and sizes the panel from the grid's width. Hide only
 * switches visibility. ShowHideSidebarAction receives false on show and true on hide.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
	public class Sidebar : ContentView
	{
		/// <summary>
		/// Share of the parent width taken by the panel; for example, a 400-wide grid on a phone
		/// gives 400 × 0.9 = 360.
		/// </summary>
		private readonly double WidthFactor = SystemInfo.Current.IsPhone ? 0.9 : 0.7;

		private readonly Grid _parent;
		private BoxView _hideBox;
		private int _rows;
		private int _columns;

		public Action<bool> ShowHideSidebarAction;

		protected Sidebar(Grid parent)
		{
			_parent = parent;
			BackgroundColor = Color.FromUint(0xFF333333);
			HorizontalOptions = LayoutOptions.End;
			IsVisible = false;
		}

		public void Show()
		{
			if (_hideBox == null)
			{
				_hideBox = new BoxView { Opacity = 0.7, Color = Colors.Black };
				var gesture = new TapGestureRecognizer();
				gesture.Tapped += HideBoxTappedHandler;
				_hideBox.GestureRecognizers.Add(gesture);
				_parent.Children_Add(_hideBox, 0, 0);
			}
			// A grid without definitions counts as one row or column, so the spans are never zero.
			_rows = _parent.RowDefinitions?.Count ?? 1;
			_columns = _parent.ColumnDefinitions?.Count ?? 1;
			_rows = Math.Max(_rows, 1);
			_columns = Math.Max(_columns, 1);
			Grid.SetRowSpan(this, _rows);
			Grid.SetColumnSpan(this, _columns);
			Grid.SetRowSpan(_hideBox, _rows);
			Grid.SetColumnSpan(_hideBox, _columns);
			// Raising the box first and the panel second leaves the panel on top of the dimmer.
			_parent.RaiseChild(_hideBox);
			_parent.RaiseChild(this);
			// The width is read from the parent at each Show, so it reflects the grid's size at
			// that moment.
			WidthRequest = _parent.Width * WidthFactor;
			_hideBox.IsVisible = true;
			IsVisible = true;
			OnShown();
			ShowHideSidebarAction?.Invoke(false);
		}

		public void Hide()
		{
			if (_hideBox != null)
			{
				_hideBox.IsVisible = false;
			}
			IsVisible = false;
			ShowHideSidebarAction?.Invoke(true);
		}

		protected virtual void OnShown()
		{
		}

		private void HideBoxTappedHandler(object sender, EventArgs e)
		{
			Hide();
		}
	}
}
