/*
 * Titled divider: each render builds a grid holding a silver label and a 1-unit-high silver line
 * and hands it to ctj.AddElementControls. Removal drops every reference, so the next render
 * rebuilds from scratch.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class SeparatorElement : EditorElement
    {
        private readonly string _title;
        private Grid _grid;
        private BoxView _line;
        private Label _label;

        /// <summary>
        /// Protected, so only subclasses such as the chaser and layer separators create one.
        /// </summary>
        protected SeparatorElement(string title, int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
            _title = title;
        }        

        protected override void RenderControls()
        {
            _grid = new Grid()
            {
                HeightRequest = App.Sizes.StandardHeight,
                Margin = new Thickness(0, 0, 0, App.Sizes.Small/2.0),
            };

            _line = new BoxView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                BackgroundColor = Color.Silver,
                VerticalOptions = LayoutOptions.End,
            };

            _label = new SelmerelLabel()
            {
                Text = _title,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Silver,
            };

            // Both children sit in the grid's single default cell; the line's End alignment puts
            // it at the bottom edge under the centered label.
            _grid.Children.Add(_label);
            _grid.Children.Add(_line);

            ctj.AddElementControls(
                _elementIndex, 0,
                _grid);

            base.RenderControls();
        }

        protected override void RemoveControls()
        {
            // Must run before _grid is cleared, since the same instance that was added is what
            // gets removed.
            ctj.RemoveElementControls(_grid);
            _grid = null;
            _line = null;
            _label = null;

            base.RemoveControls();
        }
    }
}
