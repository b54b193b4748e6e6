/*
 * Base class for panels that edit one layer's parameters. The constructor creates an ElementGrid,
 * adds it to the editor at the element index, and then calls Initialize, where subclasses add a
 * header and controls through the Add* helpers. Each bound helper hooks ValueChanging to cancel
 * the edit when OnStartLayerChange refuses it. It hooks ValueChanged to write the byte value into
 * the layer and report the parameter through LayerElement.OnLayerChanged. InvalidateEditorHeight
 * resizes the grid and its row in the parent from the grid's own row heights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Xamarin.Forms;

namespace JaldaLin
{
    public abstract class LayerEditorElement : BaseLayerElement
    {
        public readonly LayerElement LayerElement;
        public LayerEditorType EditorType { get; }

        protected ElementGrid ElementGrid;

        private SelmerelLabel _header;
       
        protected LayerEditorElement(int elementIndex, IEditor editor, LayerElement layerElement, LayerEditorType editorType) 
            : base(elementIndex, editor)
        {
            EditorType = editorType;
            LayerElement = layerElement;
            ElementGrid = new ElementGrid(100)
            {
                BackgroundColor = App.Colors.DarkGrayColor,
                Padding = new Thickness(4, 0, 4, 0)
            };

            Editor.AddElementControls(_elementIndex, ElementGrid);
            // Initialize runs inside the base constructor. A subclass override therefore sees
            // ElementGrid and its own field initializers, but its constructor body has not run
            // yet.
            Initialize();
        }

        protected virtual void Initialize() { }

        protected void InvalidateEditorHeight()
        {
            var sb = new StringBuilder();

            try
            {
                if (ElementGrid == null)
                    return;
                // Each marker records the last step reached, so the text passed with a caught
                // exception shows where the resize stopped.
                sb.Append("q0");
                var rows = ElementGrid.RowDefinitions;
                sb.Append("q1");
                // The height is the sum of each row's Height.Value. For example, rows of 40 and 60
                // give 100.
                var newHeight = rows.Sum(x => x.Height.Value);
                sb.Append("q2");
                ElementGrid.HeightRequest = newHeight;
                sb.Append("q3");
                // The parent must be a Grid. Any other parent makes the cast throw, and the catch
                // below handles it.
                var gridParent = ((Grid)(ElementGrid.Parent));
                sb.Append("q4");
                // The parent row gets the grid height plus spacing above and below. With a height
                // of 100 and a spacing of 5, the row becomes 110.
                gridParent.RowDefinitions[_elementIndex].Height = ElementGrid.HeightRequest + (2 * App.Sizes.Spacing);
                sb.Append("q5");
            }
            catch (Exception ex)
            {
                Tiamat.ShitHappens(ex, sb.ToString());
            }
        }

        protected override bool IsActive()
        {
            return true;
        }

        private bool IsEditable => DataService.Instance.GetLayers().Count(l => l.State == LayerState.Ready) != 512;

        public void OnRemove()
        {
            RemoveControls();
        }

        protected bool OnStartLayerChange()
        {
            return LayerElement.OnStartLayerChange();
        }

        protected void ChangeLayer(LayerParam parameter, byte value)
        {
            LayerElement.Layer.SetValue(parameter, value);
            OnLayerChanged(parameter);
        }

        protected void OnLayerChanged(LayerParam parameter)
        {
            LayerElement.OnLayerChanged(this, parameter);
        }

        /// <summary>
        /// AddHeader must have run before this, or _header is null here. Any type other than Effect
        /// gets the geometry title, and the layer Id is appended in brackets.
        /// </summary>
        protected override void UpdateControls()
        {
            base.UpdateControls();
            var title = EditorType == LayerEditorType.Effect ? Localization.Current.layers_effect_parameters : Localization.Current.layers_layer_geometry;
            var id = $" [{LayerElement.Layer.Id}]";
            _header.Text = title + id;
        }

        protected void AddHeader(int elementIndex)
        {
            _header = new SelmerelLabel
            {
                TextColor = Color.White,
                HeightRequest = App.Sizes.StandardHeight,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };

            ElementGrid.AddElementControls(elementIndex, _header);
        }

        /// <summary>
        /// The entry starts at the layer's current value for the parameter. New values are cast to
        /// byte, so the minimum and maximum need to stay within 0–255.
        /// </summary>
        protected LayerControlPair<NumericEntryControl> AddNumericControl(int index, string title, LayerParam parameter, int minimumValue, int maximumValue)
        {
            var label = new LayerDoubleLabel(title);
            var numericEntry = new NumericEntryControl(Formatters.InfinityFormatter)
            {
                MinimumValue = minimumValue,
                MaximumValue = maximumValue,
                Step = 1,
                Value = LayerElement.Layer.GetValue(parameter)
            };

            numericEntry.ValueChanging += (sender, e) =>
            {
                // Cancelling here leaves both the entry and the layer unchanged when
                // OnStartLayerChange returns false.
                e.Cancel = !OnStartLayerChange();
            };

            numericEntry.ValueChanged += (i) =>
            {
                ChangeLayer(parameter, (byte)i);
            };

            ElementGrid.AddElementControls(index, label, numericEntry);

            return new LayerControlPair<NumericEntryControl>
            {
                Label = label,
                Control = numericEntry
            };
        }

        protected LayerControlPair<CustomSlider> AddSliderControl(int index, string title, LayerParam parameter, SliderValueConverter converter)
        {
            // The slider pair receives the layer, parameter and converter, so the initial value
            // and the mapping between slider and byte are set up there.
            var sliderPair = new LayerSliderPair(title, LayerElement.Layer, parameter, converter);

            sliderPair.Control.ValueChanging += (sender, e) =>
            {
                e.Cancel = !OnStartLayerChange();
            };

            sliderPair.Control.ValueChanged += (sender, e) =>
            {
                ChangeLayer(parameter, (byte)e);
            };


            ElementGrid.AddElementControls(index, sliderPair.Label, sliderPair.Control);

            return sliderPair;
        }

        /// <summary>
        /// This overload only builds an off/on selector, with 0 for off and 1 for on. No value or
        /// handlers are attached, so the caller does the binding.
        /// </summary>
        protected LayerControlPair<TextRadioGroup<byte>> AddBoolControl(int index, string title)
        {
            var boolLabel = new LayerDoubleLabel(title);
            var boolSelector = new TextRadioGroup<byte>
            {
                Data = new Dictionary<byte, string> { { 0, Localization.Current.general_off }, { 1, Localization.Current.general_on } }
            };

            ElementGrid.AddElementControls(index, boolLabel, boolSelector);

            return new LayerControlPair<TextRadioGroup<byte>>
            {
                Label = boolLabel,
                Control = boolSelector
            };
        }

        /// <summary>
        /// This overload binds the selector to a parameter. It sets the value from the layer before
        /// attaching handlers, so the initial assignment is neither checked nor written back.
        /// </summary>
        protected void AddBoolControl(int index, string title, LayerParam parameter)
        {
            var pair = AddBoolControl(index, title);
            pair.Control.Value = LayerElement.Layer.GetValue(parameter);

            pair.Control.ValueChanging += (sender, e) =>
            {
                e.Cancel = !OnStartLayerChange();
            };

            pair.Control.ValueChanged += (sender, e) =>
            {
                // The selected key is already a byte, so 0 or 1 goes straight into the layer.
                ChangeLayer(parameter, e.NewValue);
            };

        }
    } 
}
