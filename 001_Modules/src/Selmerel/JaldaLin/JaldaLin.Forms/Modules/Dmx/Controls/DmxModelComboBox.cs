/*
 * Shows DMX models in a combo box keyed by int. Each item view is a `DmxModelGrid` that holds one
 * bold, transparent `DoubleLabel` at standard height. `UpdateView` writes the model's `Code` into
 * the label title and its `Name` into the detail line.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxModelGrid : Grid
    {
        public DoubleLabel Label { get; }

        public DmxModelGrid()
        {
            // The assignment inside `Children.Add` stores the label in the read-only property and
            // adds it to the grid in a single step.
            Children.Add(Label = new DoubleLabel
            {
                BackgroundColor = Xamarin.Forms.Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = SelmerelSizes.StandardHeight,
                Margin = new Thickness(4, 0)
            });
        }
    }

    public class DmxModelComboBox : ComboBox<int, DmxModel, DmxModelGrid> 
    {
        public DmxModelComboBox() {
            AutomationId = "dmx_model";
        }
        
        protected override DmxModelGrid GetView()
        {
            return new DmxModelGrid {BackgroundColor = Color};
        }

        protected override void UpdateView(DmxModelGrid view, DmxModel viewModel)
        {
            view.Label.Title = viewModel.Code;
            view.Label.Detail = viewModel.Name;
        }
    }
}
