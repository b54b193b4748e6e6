using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxDmxTesterManualElement : Grid
    {
        private readonly SelmerelLabel _addressLabel;
        private readonly CustomSlider _slider;
        private readonly CrmxValueLabel _valueLabel;
        private int _address;

        public event EventHandler ValueChanged;
        public event EventHandler SliderDoubleTapped;

        public CrmxDmxTesterManualElement()
        {
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            _addressLabel = new SelmerelLabel();
            _slider = new CustomSlider { Minimum = 0, Maximum = 255 };
            _slider.ValueChanged += (sender, value) => { UpdateLabel(); ValueChanged?.Invoke(this, EventArgs.Empty); };
            _slider.DoubleTapped += () => SliderDoubleTapped?.Invoke(this, EventArgs.Empty);
            _valueLabel = new CrmxValueLabel();
            this.Children_Add(_addressLabel, 0, 0);
            this.Children_Add(_slider, 1, 0);
            this.Children_Add(_valueLabel, 2, 0);
        }

        public int Address
        {
            get => _address;
            set
            {
                _address = value;
                _addressLabel.Text = value.ToString();
            }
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
            _valueLabel.Text = Value.ToString();
    }
}
