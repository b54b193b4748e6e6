/*
 * Base class for layer editor panels that edit one layer's parameters. The constructor creates an
 * ElementGrid, adds it to the editor at this element's index, and then calls the virtual
 * Initialize, where subclasses add their rows. The Add* helpers build label-and-control rows tied
 * to a LayerParam. Each bound control cancels a pending change when
 * LayerElement.OnStartLayerChange returns false, and on a committed change it writes the byte to
 * the layer and notifies the LayerElement. UpdateControls writes the header text, so AddHeader
 * must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
	public abstract class LayerEditorElement : BaseLayerElement
	{
		#region Fields

		/// <summary>
		/// Tag passed to Logger when height recalculation fails.
		/// </summary>
		private const string TAG = nameof(LayerEditorElement);

		public readonly LayerElement LayerElement;

		protected ElementGrid ElementGrid;

		private SelmerelLabel _header;

		#endregion

		#region Properties

		public LayerEditorType EditorType { get; }

		#endregion

		#region Constructors and Destructors

		protected LayerEditorElement(int elementIndex, IEditor editor, LayerElement layerElement, LayerEditorType editorType) : base(elementIndex, editor)
		{
			EditorType = editorType;
			LayerElement = layerElement;
			ElementGrid = new ElementGrid(100, 2, 5) { BackgroundColor = SelmerelColors.DarkGrayColor, Padding = new Thickness(4, 0, 4, 0)};

			Editor.AddElementControls(_elementIndex, ElementGrid);

			// Runs inside the base constructor, so a subclass's override runs before that
			// subclass's constructor body.
			Initialize();
		}

		#endregion

		#region Methods

		protected virtual void Initialize()
		{
		}

		/// <summary>
		/// Sums the Value of every row definition in the grid and sets that as the grid's
		/// HeightRequest. It then sets the parent grid's row at _elementIndex to that height plus
		/// two spacings. For example, rows of 40 and 60 give 100, and the parent row becomes 100 +
		/// 2 × Spacing. A parent that is not a Grid, or a row index out of range, throws; the
		/// exception is logged and the height is left partly updated.
		/// </summary>
		protected void InvalidateEditorHeight()
		{
			try
			{
				if (ElementGrid is null)
				{
					return;
				}

				var height = ((Grid)ElementGrid).RowDefinitions.Sum(x => x.Height.Value);
				ElementGrid.HeightRequest = height;
				((Grid)ElementGrid.Parent).RowDefinitions[_elementIndex].Height = ElementGrid.HeightRequest + 2 * SelmerelSizes.Spacing;
			}
			catch (Exception ex)
			{
				Logger.Error(TAG, ex);
			}
		}

		#endregion

		#region Methods

		protected override bool IsActive()
		{
			return true;
		}

		/// <summary>
		/// Counts the layers whose State is On and is false only when that count is exactly 512.
		/// </summary>
		private bool IsEditable
		{
			get
			{
				var state = DataService.Instance.GetLayers().Count(l => l.State == LayerState.On);
				return state != 512;
			}
		}
		
		public void OnRemove()
		{
			RemoveControls();
		}

		/// <summary>
		/// Result acts as a gate: each bound control cancels its change when this returns false.
		/// </summary>
		protected bool OnStartLayerChange()
		{
			return LayerElement.OnStartLayerChange();
		}

		/// <summary>
		/// Writes the value into the layer before notifying, so listeners read the new value.
		/// </summary>
		protected void ChangeLayer(LayerParam parameter, byte value)
		{
			LayerElement.Layer.SetValue(parameter, value);
			OnLayerChanged(parameter);
		}

		protected void OnLayerChanged(LayerParam parameter)
		{
			LayerElement.OnLayerChanged(this, parameter);
		}

		protected override void UpdateControls()
		{
			base.UpdateControls();
			// Any editor type other than Effect gets the geometry title.
			var title = EditorType == LayerEditorType.Effect ? Localization.Current.layers_effect_parameters : Localization.Current.layers_layer_geometry;
			var suffixTitle = $" [{LayerElement.Layer.Id}]";
			// _header exists only after AddHeader has been called; without that call this line
			// throws.
			_header.Text = title + suffixTitle;
		}

		protected void AddHeader(int elementIndex)
		{
			_header = new SelmerelLabel
			{
				FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			
			ElementGrid.AddElementControls(elementIndex, _header);
		}

		protected LayerControlPair<NumericEntryControl> AddNumericControl(int index,
			string title, LayerParam parameter, int minimumValue, int maximumValue)
		{
			var label = new LayerDoubleLabel(title);

			// The initial value is read from the layer, and the step is fixed at 1 between the
			// given limits.
			var control = new NumericEntryControl(Formatters.InfinityFormatter)
			{
				MinimumValue = minimumValue,
				MaximumValue = maximumValue,
				Step = 1,
				Value = LayerElement.Layer.GetValue(parameter)
			};

			control.ValueChanging += ((sender, e) =>
			{
				e.Cancel = !OnStartLayerChange();
			});

			control.ValueChanged += (newValue =>
			{
				// The (byte) cast keeps only the low eight bits in an unchecked context, so 300
				// would be stored as 44.
				ChangeLayer(parameter, (byte)newValue);
			});

			ElementGrid.AddElementControls(index, label, control);
			return new LayerControlPair<NumericEntryControl>(){Label = label, Control = control};
		}

		protected LayerControlPair<CustomSlider> AddSliderControl(int index,
			string title, LayerParam parameter, SliderValueConverter converter)
		{
			var pair = new LayerSliderPair(title, LayerElement.Layer,
				parameter, converter);

			pair.Control.ValueChanging += ((sender, e) =>
			{
				e.Cancel = !OnStartLayerChange();
			});

			pair.Control.ValueChanged += ((sender, e) =>
			{
				ChangeLayer(parameter, (byte)e);
			});

			ElementGrid.AddElementControls(index, pair.Label, pair.Control);
			return pair;
		}

		/// <summary>
		/// Attaches no change handlers and sets no value; callers wire these themselves.
		/// </summary>
		private LayerControlPair<TextRadioGroup<byte>> AddTextRadioGroupControl(int index, string title, Dictionary<byte, string> data)
		{
			var label = new LayerDoubleLabel(title);

			var control = new TextRadioGroup<byte>()
			{
				Data = data
			};

			ElementGrid.AddElementControls(index, label, control);
			return new LayerControlPair<TextRadioGroup<byte>>(){Control = control, Label = label};
		}
		protected LayerControlPair<TextRadioGroup<byte>> AddPixelsControl(int index, string title)
		{
			var data = new Dictionary<byte, string>
			{
				{ 0, "0°" },
				{ 8, "90°" },
				{ 2, Localization.Current.layers_one_pixel }
			};

			return AddTextRadioGroupControl(index, title, data);
		}

		protected LayerControlPair<TextRadioGroup<byte>> AddBoolControl(int index, string title)
		{
			var data = new Dictionary<byte, string>
			{
				{ 0, Localization.Current.general_off },
				{ 1, Localization.Current.general_on }
			};

			return AddTextRadioGroupControl(index, title, data);
		}

		/// <summary>
		/// The value is set before the handlers are attached, so loading the layer's current value
		/// never calls ChangeLayer.
		/// </summary>
		protected void AddBoolControl(int index, string title, LayerParam parameter)
		{
			var pair = AddBoolControl(index, title);
			pair.Control.Value = LayerElement.Layer.GetValue(parameter);

			pair.Control.ValueChanging += ((sender, e) =>
			{
				e.Cancel = !OnStartLayerChange();
			});

			pair.Control.ValueChanged += (sender, e) =>
			{
				ChangeLayer(parameter, e.NewValue);
			};
		}

		#endregion
	}
}
