/*
 * Turns a view into a panel that lies over its parent grid. Show creates a dark, tappable box on
 * first use and stretches both the box and the panel over every row and column. It raises them
 * above the other children and sizes the panel to a share of the parent's width. Tapping the box
 * hides both. ShowHideSidebarAction gets false on show and true on hide, and subclasses extend
 * OnShown.
 */
using Xamarin.Forms;

using System;

namespace JaldaLin {
    public class Sidebar : ContentView {
        private readonly Grid _parent;
        private readonly double WidthFactor;
        private BoxView _hideBox;

        private int _rows;
        private int _columns;

        public Action<bool> ShowHideSidebarAction;

        protected Sidebar(Grid parent) {
            // With a parent 400 wide, the panel is 360 wide on a phone and 280 elsewhere.
            WidthFactor = Device.Idiom == TargetIdiom.Phone ? 0.9 : 0.7;
            _parent = parent;

            BackgroundColor = Color.FromUint(0xff333333);
            HorizontalOptions = LayoutOptions.End;
            IsVisible = false;
        }

        public void Show() {
            if (_hideBox == null) {
                _hideBox = new BoxView { Opacity = 0.7, Color = Color.Black };

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += HideBoxTappedHandler;
                _hideBox.GestureRecognizers.Add(tapGestureRecognizer);

                _parent.Children.Add(_hideBox);
            }

            // A null or empty definition list counts as one row or column, so the spans are never
            // zero.
            _rows = _parent.RowDefinitions?.Count ?? 1;
            _columns = _parent.ColumnDefinitions?.Count ?? 1;
            _rows = Math.Max(_rows, 1);
            _columns = Math.Max(_columns, 1);

            Grid.SetRowSpan(this, _rows);
            Grid.SetColumnSpan(this, _columns);
            Grid.SetRowSpan(_hideBox, _rows);
            Grid.SetColumnSpan(_hideBox, _columns);

            _parent.RaiseChild(_hideBox);
            _parent.RaiseChild(this);

            WidthRequest = _parent.Width * WidthFactor;
            _hideBox.IsVisible = true;
            IsVisible = true;

            OnShown();

            ShowHideSidebarAction?.Invoke(false);
        }

        /// <summary>
        /// Show must have run once before this, since the box is created there.
        /// </summary>
        public void Hide() {
            _hideBox.IsVisible = false;
            IsVisible = false;

            ShowHideSidebarAction?.Invoke(true);
        }

        protected virtual void OnShown() { }

        private void HideBoxTappedHandler(object sender, EventArgs e) {
            Hide();
        }
    }
}
