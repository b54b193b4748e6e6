/*
 * Builds and drives the geometry section of a layer editor: start, length, speed, direction,
 * one-pixel, loop, repeat, edge, edge fade and post delay controls, each placed in the grid row
 * named by the index constants. Interactive controls call OnStartLayerChange before a change and
 * cancel it when that returns false; afterwards the new value is written to the layer and the
 * changed parameter is reported through OnLayerChanged. Speed is edited on an 8-bit slider but
 * stored as a 16-bit value that is sent as two separate bytes. The direction view's stopped state
 * disables the slider and zeroes both speed bytes.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayerGeometryEditorElement : LayerEditorElement
    {
        #region Index
        /// <summary>
        /// Each constant is the row index passed when that label and control pair is added to the
        /// grid.
        /// </summary>
        private static class LayerGeometryEditorElementIndex
        {
            public const int Header = 0;
            public const int Warning = 1;
            public const int Start = 2;
            public const int Length = 3;
            public const int Speed = 4;
            public const int Direction = 5;
            public const int OnePixel = 6;
            public const int Loop = 7;
            public const int Repeat = 8;
            public const int Edge = 9;
            public const int EdgeFade = 10;
            public const int PostDelay = 11;
        }
        #endregion

        #region Control declaration
        private LayerDirectionView _direction;
        private NumericEntryControl _loop;
        private NumericEntryControl _repeat;
        private DoubleLabel _edgeLabel;
        private LayerEdgeImageRadioGroup _edge;
        private LayerControlPair<CustomSlider> _startControl;
        private LayerControlPair<CustomSlider> _lengthControl;
        private DoubleLabel _speedLabel;
        private CustomSlider _speedSlider;
        /// <summary>
        /// Slider value put back when the direction view leaves the stopped state. It holds the
        /// speed from just before stopping, or the 8-bit form of 200 when the layer loaded with
        /// speed 0.
        /// </summary>
        private double _defaultSpeedValue;
        #endregion

        public LayerGeometryEditorElement(int elementIndex, IEditor editor, LayerElement layerElement)
            : base(elementIndex, editor, layerElement, LayerEditorType.Geometry) { }

        #region Initialize
        protected override void Initialize()
        {
            AddHeader(LayerGeometryEditorElementIndex.Header);

            _startControl = AddSliderControl(
                LayerGeometryEditorElementIndex.Start,
                Localization.Current.layers_start,
                LayerParam.Start,
                new PercentSliderValueConverter());
            _lengthControl = AddSliderControl(
                LayerGeometryEditorElementIndex.Length,
                Localization.Current.layers_length,
                LayerParam.Length,
                new PercentSliderValueConverter(2.55));

            // These handlers only report Start and Length through OnLayerChanged so that other
            // listeners hear about the change.
            _startControl.Control.ValueChanged += StartChangedHandler;
            _lengthControl.Control.ValueChanged += LengthChangedHandler;

            // Speed
            _speedLabel = new DoubleLabel { Text = Localization.Current.editor_speed, TextColor = App.Colors.WhiteTextColor };
            // The slider works in 8-bit units from 1 to 254, and SpeedConvert maps them to and
            // from the stored 16-bit speed. Zero is not on the slider; a stop is expressed by the
            // direction view instead.
            _speedSlider = new CustomSlider { Minimum = 1, Maximum = 254 };
            _speedSlider.ValueChanging += SpeedValueChanging;
            _speedSlider.DoubleTapped += SliderDoubleTappedHandler;
            _speedSlider.ValueChanged += SliderValueChangedHandler;

            ElementGrid.AddElementControls(LayerGeometryEditorElementIndex.Speed, _speedLabel, _speedSlider);

            // Direction
            var labelForDirection = new LayerDoubleLabel("");

            // The view starts stopped when the stored 16-bit speed is zero. Its Value is the raw
            // direction byte, and the one-pixel switch below also edits that byte.
            _direction = new LayerDirectionView(true)
            {
                IsStopped = LayerElement.Layer.Speed16Bit == 0,
                Value = LayerElement.Layer.Direction
            };
            _direction.ValueChanging += DirectionValueChangingHandler;
            _direction.ValueChanged += DirectionChangedHandler;

            ElementGrid.AddElementControls(LayerGeometryEditorElementIndex.Direction, labelForDirection, _direction);

            // Must follow the direction view's creation, because the slider is usable only while
            // the layer is moving.
            _speedSlider.IsEnabled = !_direction.IsStopped;

            // 1 pixel
            var onePixel = AddBoolControl(LayerGeometryEditorElementIndex.OnePixel, Localization.Current.layers_one_pixel);

            // The one-pixel flag has no field of its own. It is read from, and written back into,
            // the same direction byte.
            byte tmpEdge = BitUtils.GetBit(_direction.Value, 1); // bit 1
            onePixel.Control.Value = tmpEdge;
            onePixel.Control.ValueChanging += (s, e) => e.Cancel = !OnStartLayerChange();
            onePixel.Control.ValueChanged += (s, e) =>
            {
                bool set = e.NewValue != 0;

                // Starting from the current byte means only bit 1 changes and every other
                // direction bit is kept. Both the view and the layer then get the new byte, and it
                // is reported as Byte4, the same parameter the direction handler reports.
                byte tmp = _direction.Value;

                if (set)
                    tmp = BitUtils.SetBit(tmp, 1); // set bit
                else
                    tmp = BitUtils.ResetBit(tmp, 1); // reset bit

                _direction.Value = tmp;
                LayerElement.Layer.Direction = _direction.Value;

                OnLayerChanged(LayerParam.Byte4);
            };

            // Loop count
            AddNumericControl(LayerGeometryEditorElementIndex.Loop, Localization.Current.layers_loop,
                LayerParam.Loop, 0, 255);

            // Repeat count
            AddNumericControl(LayerGeometryEditorElementIndex.Repeat, Localization.Current.layers_repeat,
                LayerParam.Repeat, 1, 32);

            // Edge
            _edgeLabel = new LayerDoubleLabel(Localization.Current.layers_edge);
            _edge = new LayerEdgeImageRadioGroup() { Value = LayerElement.Layer.Edge };
            _edge.ValueChanging += EdgeValueChangingHandler;
            _edge.ValueChanged += EdgeValueChangedHandler;

            ElementGrid.AddElementControls(LayerGeometryEditorElementIndex.Edge, _edgeLabel, _edge);

            // 'Edge fade' slider
            AddSliderControl(
                LayerGeometryEditorElementIndex.EdgeFade,
                Localization.Current.layers_edge_fade,
                LayerParam.EdgeFade,
                new PercentSliderValueConverter());

            // Post delay
            AddSliderControl(
                LayerGeometryEditorElementIndex.PostDelay,
                Localization.Current.layers_post_delay,
                LayerParam.Delay,
                new PercentSliderValueConverter { PercentMax = 400 });

            // Runs last because the speed label reads _direction.IsStopped, so the direction view
            // must already exist.
            UpdateSpeedFromLayer();
        }

        /// <summary>
        /// Loads the stored 16-bit speed into the slider in 8-bit form. A stored speed of 0 means
        /// stopped; in that case the restore value becomes To8bit(200), so resuming gives a moving
        /// speed instead of zero.
        /// </summary>
        private void UpdateSpeedFromLayer()
        {
            short speed = LayerElement.Layer.Speed16Bit;
            double speed8bit = SpeedConvert.To8bit(speed);
            _speedSlider.Value = speed8bit;

            if (speed == 0)
                speed8bit = SpeedConvert.To8bit(200);

            _defaultSpeedValue = speed8bit;

            UpdateSpeedLabel(speed);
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
        /// Converts the slider value to 16 bits and splits it with BitConverter, which on
        /// little-endian platforms puts the low byte first. For example, 300 (0x012C) gives lsb
        /// 0x2C and msb 0x01. Only the first two of the four int bytes are sent.
        /// </summary>
        private void UpdateSpeed()
        {
            int speed16bit = SpeedConvert.To16bit(_speedSlider.Value);

            byte[] segments = System.BitConverter.GetBytes(speed16bit);

            UpdateSpeedLabel(speed16bit);

            // When layer turns off, masked values won't be transmitted.
            var lsb = _direction.IsStopped ? (byte)0 : segments[0];
            var msb = _direction.IsStopped ? (byte)0 : segments[1];

            // The low byte goes to Byte3 and the high byte to Byte9. Both are zero while stopped.
            ChangeLayer(LayerParam.Byte3, lsb);
            ChangeLayer(LayerParam.Byte9, msb);
        }

        /// <summary>
        /// Opens a time-entry popup seeded with the current 16-bit speed and the bounds 0.09 and
        /// 561. Any result other than OK leaves the slider unchanged. On OK, the seconds are
        /// converted to 16 bits, then to the slider's 8-bit scale, and assigned through
        /// ValueFromUser.
        /// </summary>
        private async void SliderDoubleTappedHandler()
        {
            int speed16bit = SpeedConvert.To16bit(_speedSlider.Value);
            var prompt = TimeValueEntryPopup.CreateFor16Bit(
                Localization.Current.editor_speed,
                speed16bit,
                0.09,
                561);

            var result = await prompt.Show(App.CurrentPage);

            if (result != PopupResult.OK)
                return;

            speed16bit = SpeedConvert.To16BitFromSeconds(prompt.GetSeconds());
            _speedSlider.ValueFromUser = SpeedConvert.To8bit(speed16bit);
        }

        /// <summary>
        /// While stopped, the stop text replaces the number whatever speed16bit is.
        /// </summary>
        private void UpdateSpeedLabel(int speed16bit = 0)
        {
            _speedLabel.Detail = _direction.IsStopped ? Localization.Current.general_speed_stop : SpeedConvert.ToStringFrom16Bit(speed16bit);
        }

        protected override void RenderControls()
        {
            // The editor height is recomputed before the base class renders the controls.
            InvalidateEditorHeight();

            base.RenderControls();
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Pulls Start or Length back from the layer into its slider and refreshes that slider's
        /// label. Every other parameter is ignored.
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
        #endregion

        #region Sliders

        #region Start/length sliders

        private void StartChangedHandler(object sender, double e)
        {
            OnLayerChanged(LayerParam.Start);
        }

        private void LengthChangedHandler(object sender, double e)
        {
            OnLayerChanged(LayerParam.Length);
        }
        #endregion
        #endregion

        #region Speed/Direction/edge

        #region Direction
        private void DirectionValueChangingHandler(object sender, ValueChangingEventArgs e)
        {
            e.Cancel = !OnStartLayerChange();
        }

        /// <summary>
        /// There are three cases. When stopping, the slider is disabled, its value is saved, and
        /// UpdateSpeed sends zero bytes because IsStopped is now true; this branch writes only the
        /// speed bytes. When resuming from a stop, the saved speed is restored, the direction byte
        /// is written and reported, and the speed bytes are sent again. Otherwise only the
        /// direction byte changes.
        /// </summary>
        private void DirectionChangedHandler(bool wasStopped)
        {
            if (_direction.IsStopped)
            {
                _speedSlider.IsEnabled = false;
                _defaultSpeedValue = _speedSlider.Value;
                UpdateSpeed();
            }
            else if (wasStopped)
            {// Was = 0, now != 0
                _speedSlider.Value = _defaultSpeedValue;
                _speedSlider.IsEnabled = true;
                LayerElement.Layer.Direction = _direction.Value;
                OnLayerChanged(LayerParam.Byte4);
                UpdateSpeed();
            }
            else
            {
                LayerElement.Layer.Direction = _direction.Value;
                OnLayerChanged(LayerParam.Byte4);
            }
        }
        #endregion

        private void EdgeValueChangingHandler(object sender, ValueChangingEventArgs e)
        {
            e.Cancel = !OnStartLayerChange();
        }

        private void EdgeValueChangedHandler(object sender, ValueChangedEventArgsT<LayerEdge> e)
        {
            // Reads the value from the control rather than from the event args, and reports the
            // edge as Byte6.
            LayerElement.Layer.Edge = _edge.Value;
            OnLayerChanged(LayerParam.Byte6);
        }
        #endregion

        #region Remove controls
        protected override void RemoveControls()
        {
            // Detaches this element's grid from the editor and drops the reference before the base
            // class runs its own cleanup.
            Editor.RemoveElementControls(ElementGrid);
            ElementGrid = null;
            base.RemoveControls();
        }
        #endregion
    }
}
