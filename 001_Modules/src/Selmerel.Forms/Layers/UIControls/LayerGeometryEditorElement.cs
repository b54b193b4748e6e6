/*
 * Editor section for a layer's geometry, with rows for start, length, speed, direction, pixels,
 * loop, repeat, edge, edge fade and post delay, placed by the indices in
 * LayerGeometryEditorElementIndex. Initialize builds the rows and wires their events, and every
 * changing event cancels the edit when OnStartLayerChange refuses. Speed and direction are
 * coupled: stopping remembers the slider value and writes a zero 16-bit speed, and restarting
 * restores it. The direction byte is shared by the direction view and the pixels control, each
 * editing different bits.
 */
using Selmerel.UI.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayerGeometryEditorElement : LayerEditorElement
    {
        LayerDirectionView _direction;
        DoubleLabel _edgeLabel;
        LayerEdgeImageRadioGroup _edge;
        LayerControlPair<CustomSlider> _startControl;
        LayerControlPair<CustomSlider> _lengthControl;

        DoubleLabel _speedLabel;
        CustomSlider _speedSlider;
        /// <summary>
        /// 8-bit slider value restored when the direction view leaves the stopped state.
        /// </summary>
        double _defaultSpeedValue;
        /// <summary>
        /// Row positions passed to AddHeader and ElementGrid.AddElementControls.
        /// </summary>
        private static class LayerGeometryEditorElementIndex
        {
            public const int Header = 0;
            public const int Warning = 1;
            public const int Start = 2;
            public const int Length = 3;
            public const int Speed = 4;
            public const int Direction = 5;
            public const int Pixels = 6;
            public const int Loop = 7;
            public const int Repeat = 8;
            public const int Edge = 9;
            public const int EdgeFade = 10;
            public const int PostDelay = 11;

        }
        public LayerGeometryEditorElement(int elementIndex, IEditor editor, LayerElement layerElement) : base(elementIndex, editor, layerElement, LayerEditorType.Geometry)
        {
        }

        protected override void Initialize()
        {
            AddHeader((int)LayerGeometryEditorElementIndex.Header);
            _startControl = AddSliderControl((int)LayerGeometryEditorElementIndex.Start, Localization.Current.layers_start, LayerParam.Start, new PercentSliderValueConverter(0));
            _lengthControl = AddSliderControl((int)LayerGeometryEditorElementIndex.Length, Localization.Current.layers_length, LayerParam.Length, new PercentSliderValueConverter(255 / 100.0));
            _startControl.Control.ValueChanged += StartChangedHandler;
            _lengthControl.Control.ValueChanged += LengthChangedHandler;
            _speedLabel = new DoubleLabel()
            {
                Title = Localization.Current.editor_speed,
            };
            // The slider holds the 8-bit form of the speed: UpdateSpeedFromLayer fills it with
            // SpeedConvert.To8bit, and UpdateSpeed reads it back with To16bit.
            _speedSlider = new CustomSlider()
            {
                Minimum = 1,
                Maximum = 254,
            };
            _speedSlider.ValueChanging += SpeedValueChanging;
            _speedSlider.DoubleTapped += SliderDoubleTappedHandler;
            _speedSlider.ValueChanged += SliderValueChangedHandler;
            ElementGrid.AddElementControls((int)LayerGeometryEditorElementIndex.Speed, _speedLabel, _speedSlider);

            LayerDoubleLabel directionLabel = new LayerDoubleLabel("");
            // A layer whose 16-bit speed is zero opens in the stopped state.
            _direction = new LayerDirectionView(true)
            {
                IsStopped = LayerElement.Layer.Speed16Bit == 0,
                Value = LayerElement.Layer.Direction,
            };
            _direction.ValueChanging += DirectionValueChangingHandler;
            _direction.ValueChanged += DirectionChangedHandler;
            ElementGrid.AddElementControls((int)LayerGeometryEditorElementIndex.Direction, directionLabel, _direction);


            // The speed slider is usable only while the direction view is running.
            _speedSlider.IsEnabled = !_direction.IsStopped;

            var pixels = AddPixelsControl((int)LayerGeometryEditorElementIndex.Pixels, Localization.Current.dmx_settings_pixels_title);
            // The pixels control shows bits 1 and 3 of the direction byte; for example, 0b1101
            // masked with 0b1010 shows 0b1000.
            var pixelsValue = (byte)(_direction.Value & (byte)0b1010);
            pixels.Control.Value = pixelsValue;
            pixels.Control.ValueChanging += (sender, e) =>
            {
                e.Cancel = !OnStartLayerChange();
            };
            pixels.Control.ValueChanged += (sender, e) =>
            {
                var value = _direction.Value;
                // Clears bits 1 and 3 and ORs in the new value, keeping the other bits; for
                // example, 0b0101 with a new value of 0b0010 gives 0b0111. Setting
                // _direction.Value raises no direction events.
                value = (byte)((value & 0b11110101) | e.NewValue);
                _direction.Value = value;
                LayerElement.Layer.Direction = _direction.Value;
                OnLayerChanged(LayerParam.Direction);
            };

            AddNumericControl((int)LayerGeometryEditorElementIndex.Loop, Localization.Current.layers_loop, LayerParam.Loop, 0, 255);
            AddNumericControl((int)LayerGeometryEditorElementIndex.Repeat, Localization.Current.layers_repeat, LayerParam.Repetitions, 1, 32);

            _edgeLabel = new LayerDoubleLabel(Localization.Current.layers_edge);
            _edge = new LayerEdgeImageRadioGroup()
            {
                Value = LayerElement.Layer.Edge,
            };
            _edge.ValueChanged += EdgeValueChangedHandler;
            _edge.ValueChanging += EdgeValueChangingHandler;
            ElementGrid.AddElementControls((int)LayerGeometryEditorElementIndex.Edge, _edgeLabel, _edge);

            AddSliderControl((int)LayerGeometryEditorElementIndex.EdgeFade, Localization.Current.layers_edge_fade, LayerParam.EdgeFade, new PercentSliderValueConverter(0));
            AddSliderControl((int)LayerGeometryEditorElementIndex.PostDelay, Localization.Current.layers_post_delay, LayerParam.PostDelay, new PercentSliderValueConverter(0) { PercentMax = 400 });
            UpdateSpeedFromLayer();
        }

        /// <summary>
        /// A zero speed is still written to the slider, but the value to restore on restart becomes
        /// the 8-bit form of 200 instead.
        /// </summary>
        private void UpdateSpeedFromLayer()
        {
            var speedFromLayer = LayerElement.Layer.Speed16Bit;
            var value = SpeedConvert.To8bit(speedFromLayer);
            _speedSlider.Value = value;
            if (speedFromLayer == 0)
            {
                value = SpeedConvert.To8bit(200);
            }
            _defaultSpeedValue = value;
            UpdateSpeedLabel(speedFromLayer);
        }

        private void SpeedValueChanging(object sender, ValueChangingEventArgs e)
        {
            e.Cancel = !OnStartLayerChange();
        }

        private void SliderValueChangedHandler(object sender, double e)
        {
            UpdateSpeed();
        }

        /// <summary>
        /// Writes the 16-bit speed as two byte parameters, low byte first on little-endian
        /// platforms; for example, 300 is sent as 44 and 1. While stopped, both bytes are 0
        /// whatever the slider shows.
        /// </summary>
        private void UpdateSpeed()
        {
            var speed = SpeedConvert.To16bit(_speedSlider.Value);
            var bytes = System.BitConverter.GetBytes(speed);
            UpdateSpeedLabel(speed);
            var low = _direction.IsStopped ? (byte)0 : bytes[0];
            var high = _direction.IsStopped ? (byte)0 : bytes[1];
            ChangeLayer(LayerParam.Speed16Bit, low);
            ChangeLayer(LayerParam.Speed16Bit_H, high);
        }

        /// <summary>
        /// Nothing changes unless the popup returns OK. The chosen seconds are converted to a
        /// 16-bit speed and then to the slider's 8-bit value, which is assigned through
        /// ValueFromUser.
        /// </summary>
        private async void SliderDoubleTappedHandler()
        {
            var speed = SpeedConvert.To16bit(_speedSlider.Value);
            var popup = TimeValueEntryPopup.CreateFor16Bit(Localization.Current.editor_speed, speed, 0.09, 5610 / 10d);
            if (await SelmerelNavigation.Current.ShowPopup(popup) != PopupResult.OK)
                return;

            speed = SpeedConvert.To16BitFromSeconds(popup.GetSeconds());
            _speedSlider.ValueFromUser = SpeedConvert.To8bit(speed);
        }

        /// <summary>
        /// While stopped, the stop text is shown whatever speed is passed.
        /// </summary>
        void UpdateSpeedLabel(int speed16bit = 0)
        {
            _speedLabel.Detail = _direction.IsStopped ? Localization.Current.general_speed_stop : SpeedConvert.ToStringFrom16Bit(speed16bit);
        }

        protected override void RenderControls()
        {
            InvalidateEditorHeight();
            base.RenderControls();
        }

        /// <summary>
        /// Refreshes the start or length slider and its label from the layer; any other parameter
        /// is ignored.
        /// </summary>
        public void OnLayerChangedHandler(LayerParam layerParam)
        {
            switch (layerParam)
            {
                case LayerParam.Start:
                    _startControl.Control.Value = LayerElement.Layer.Start;
                    _startControl.UpdateLabel();
                    break;
                case LayerParam.Length:
                    _lengthControl.Control.Value = LayerElement.Layer.Length;
                    _lengthControl.UpdateLabel();
                    break;
            }
        }

        void StartChangedHandler(object sender, double e)
        {
            OnLayerChanged(LayerParam.Start);
        }

        void LengthChangedHandler(object sender, double e)
        {
            OnLayerChanged(LayerParam.Length);
        }


        void DirectionValueChangingHandler(object sender, ValueChangingEventArgs e)
        {
            e.Cancel = !OnStartLayerChange();
        }

        /// <summary>
        /// Stopping disables the slider, remembers its value and writes a zero speed, leaving
        /// Layer.Direction as it was. Restarting from stop restores the remembered value,
        /// re-enables the slider, stores the direction and writes the speed. A change while running
        /// only stores the direction byte.
        /// </summary>
        void DirectionChangedHandler(bool wasStopped)
        {
            if(_direction.IsStopped)
            {
                _speedSlider.IsEnabled = false;
                _defaultSpeedValue = _speedSlider.Value;
                UpdateSpeed();
            }
            else
            {
                if(wasStopped)
                {
                    _speedSlider.Value = _defaultSpeedValue;
                    _speedSlider.IsEnabled = true;
                    LayerElement.Layer.Direction = _direction.Value;
                    OnLayerChanged(LayerParam.Direction);
                    UpdateSpeed();
                }
                else
                {
                    LayerElement.Layer.Direction = _direction.Value;
                    OnLayerChanged(LayerParam.Direction);
                }
            }
        }

        void EdgeValueChangingHandler(object sender, ValueChangingEventArgs e)
        {
            e.Cancel = !OnStartLayerChange();
        }

        void EdgeValueChangedHandler(object sender, ValueChangedEventArgsT<LayerEdge> e)
        {
            LayerElement.Layer.Edge = _edge.Value;
            OnLayerChanged(LayerParam.Edge);
        }

        /// <summary>
        /// Detaches the grid from the editor and clears the reference before the base cleanup.
        /// </summary>
        protected override void RemoveControls()
        {
            Editor.RemoveElementControls(ElementGrid);
            ElementGrid = null;
            base.RemoveControls();
        }
    }
}
