using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxDmxTesterAutoElement : Grid
    {
        private readonly CustomSlider _slider;
        private readonly CrmxValueLabel _label;

        public event EventHandler ValueChanged;
        public event EventHandler SliderDoubleTapped;

        public CrmxDmxTesterAutoElement()
        {
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            _slider = new CustomSlider { Minimum = 0, Maximum = 255 };
            _slider.ValueChanged += (sender, value) => { UpdateLabel(); ValueChanged?.Invoke(this, EventArgs.Empty); };
            _slider.DoubleTapped += () => SliderDoubleTapped?.Invoke(this, EventArgs.Empty);
            _label = new CrmxValueLabel();
            this.Children_Add(_slider, 0, 0);
            this.Children_Add(_label, 1, 0);
        }

        public byte Value
        {
            get => (byte)Math.Round(_slider.Value);
            set
            {
                _slider.Value = value;
                UpdateLabel();
            }
        }

        private void UpdateLabel() =>
            _label.Text = Value.ToString();
    }
}
