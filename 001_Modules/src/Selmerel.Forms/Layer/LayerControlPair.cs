/*
 * Pairs a label with a slider for one layer parameter. The converter supplies the slider range,
 * formats the value shown in the label and runs the popup editor on a double tap. The label
 * updates after every slider change and after every popup edit.
 */
namespace JaldaLin
{
    public class LayerSliderPair : LayerControlPair<CustomSlider>
    {
        private readonly string _title;
        private readonly SliderValueConverter _converter;

        public LayerSliderPair(string title, ILayer layer, LayerParam parameter, SliderValueConverter converter)
        {
            _title = title;
            _converter = converter;

            Label = new LayerDoubleLabel(title);
            Control = new CustomSlider { Minimum = _converter.Min, Maximum = _converter.Max };
            Control.ValueChanged += ControlValueChangedHandler;
            Control.DoubleTapped += ControlDoubleTappedHandler;
            // A stored 255 is raised to the converter's Max when that range reaches past 255, so a
            // full-scale value sits at the top of the slider.
            int value = layer.GetValue(parameter);
            if (value == 255 && converter.Max > 255)
                value = (int)converter.Max;
            Control.Value = value;

            UpdateLabel();
        }

        private void ControlDoubleTappedHandler()
        {
            _converter?.EditValue(_title, Control.Value, result =>
            {
                Control.ValueFromUser = result;
                UpdateLabel();
            });
        }

        private void ControlValueChangedHandler(object sender, double e)
        {
            UpdateLabel();
        }

        public override void UpdateLabel()
        {
            Label.Detail = _converter?.FormatValue(Control.Value);
        }
    }
}
