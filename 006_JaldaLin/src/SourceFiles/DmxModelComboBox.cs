/*
 * Lists device models in a combo box keyed by model id. Each item is drawn as a grid holding one
 * bold white two-line label on a transparent background.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxModelGrid : Grid
    {
        /// <summary>
        /// Exposed so that UpdateView can set its text.
        /// </summary>
        public DoubleLabel Label { get; }

        public DmxModelGrid()
        {
            Label = new DoubleLabel
            {
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                FontSize = App.Sizes.Small,
                FitFontSize = false,
                GroupFontSizeEnabled = false,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = App.Sizes.StandardHeight,
                Margin = new Thickness(4, 0)
            };
            Children.Add(Label);
        }
    }

    public class DmxModelComboBox : ComboBox<int, DmxModel, DmxModelGrid>
    {
        protected override DmxModelGrid GetView()
        {
            var view = new DmxModelGrid();
            view.BackgroundColor = Color;
            return view;
        }

        protected override void UpdateView(DmxModelGrid view, DmxModel viewModel)
        {
            // The code is the main text and the name is the detail line; both are the joined label
            // strings built by DmxModel.
            view.Label.Text = viewModel.Code;
            view.Label.Detail = viewModel.Name;
        }
    }
}
