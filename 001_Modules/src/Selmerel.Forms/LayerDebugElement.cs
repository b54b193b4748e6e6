/*
 * Shows a read-only debug view of one layer as a four-column grid of title and value labels, with
 * two pairs per row. The constructor builds the grid and creates each label pair in a fixed order,
 * and that order decides where each pair sits. RenderControls and RemoveControls add the grid to
 * the shared editor and take it out again. UpdateWithLayer overwrites every value label from the
 * layer passed in, and from the editor's program for the first label.
 */
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
	public class LayerDebugElement : BaseLayerElement
	{
		/// <summary>
		/// Counts the label pairs placed so far. An even count puts the next pair in the left half
		/// of a new row, and an odd count puts it in the right half of the current row.
		/// </summary>
		private int _index;

		private Grid _grid;

		private Label _programLayersStringLabel;
		private Label _idLabel;
		private Label _brightnessLabel;
		private Label _startLabel;
		private Label _lengthLabel;
		private Label _speedLabel;
		private Label _directionLabel;
		private Label _loopLabel;
		private Label _edgeLabel;
		private Label _edgeFadeLabel;
		private Label _repeatLabel;
		private Label _preDelayLabel;
		private Label _postDelayLabel;
		private Label _fxLabel;
		private Label _fxParamLabel0;
		private Label _fxParamLabel1;
		private Label _fxParamLabel2;
		private Label _fxParamLabel3;
		private Label _colorCountLabel;
		private Label _rgbLabel1;
		private Label _rgbLabel2;
		private Label _rgbLabel3;
		private Label _rgbLabel4;
		private Label _rgbLabel5;
		private Label _rgbLabel6;
		private Label _rgbLabel7;
		private Label _rgbLabel8;
		private Label _stateLabel;

		public LayerDebugElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
		{
			
			// Four equal star columns, which hold title, value, title, value.
			_grid = new Grid() { HeightRequest = 300 };
			
			_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

			// The call order fixes the layout: pair n goes to row n / 2, on the left if n is even.
			// The 28 pairs give 14 rows, and "Brightness" (n = 2) lands in row 1 on the left.
			_programLayersStringLabel = CreateLabelPair("Prg.Layers");
			_idLabel = CreateLabelPair("Id");
			_brightnessLabel = CreateLabelPair("Brightness");
			_startLabel = CreateLabelPair("Start");
			_lengthLabel = CreateLabelPair("Length");
			_speedLabel = CreateLabelPair("Speed");
			_directionLabel = CreateLabelPair("Direction");
			_loopLabel = CreateLabelPair("Loop");
			_edgeLabel = CreateLabelPair("Edge");
			_edgeFadeLabel = CreateLabelPair("Edge fade");
			_repeatLabel = CreateLabelPair("Repeat");
			_preDelayLabel = CreateLabelPair("Pre delay");
			_postDelayLabel = CreateLabelPair("Post delay");
			_fxLabel = CreateLabelPair("Fx");
			_fxParamLabel0 = CreateLabelPair("FxParam 0");
			_fxParamLabel1 = CreateLabelPair("FxParam 1");
			_fxParamLabel2 = CreateLabelPair("FxParam 2");
			_fxParamLabel3 = CreateLabelPair("FxParam 3");
			_colorCountLabel = CreateLabelPair("Color count");
			_rgbLabel1 = CreateLabelPair("RGB1");
			_rgbLabel2 = CreateLabelPair("RGB2");
			_rgbLabel3 = CreateLabelPair("RGB3");
			_rgbLabel4 = CreateLabelPair("RGB4");
			_rgbLabel5 = CreateLabelPair("RGB5");
			_rgbLabel6 = CreateLabelPair("RGB6");
			_rgbLabel7 = CreateLabelPair("RGB7");
			_rgbLabel8 = CreateLabelPair("RGB8");
			_stateLabel = CreateLabelPair("State");
		}

		/// <summary>
		/// Places a title label and a value label side by side, then returns only the value label,
		/// since only its text changes later.
		/// </summary>
		private Label CreateLabelPair(string text)
		{
			var titleLabel = CreateLabel(text + ":");
			// Shows "0" until UpdateWithLayer first runs.
			var valueLabel = CreateLabel("0");
			valueLabel.TextColor = Colors.Orange;
			AddToGrid(titleLabel, valueLabel);

			return valueLabel;
		}

		private Label CreateLabel(string text)
		{
			return new SelmerelMicroLabel() { Text = text };
		}

		private void AddToGrid(Label titleLabel, Label valueLabel)
		{
			// Trace: at _index 0 a row is added and the pair goes to row 0, columns 0–1. At _index
			// 1 no row is added and the pair goes to row 0, columns 2–3. At _index 2 row 1 is
			// added.
			var isLeft = _index % 2 == 0;
			if (isLeft)
			{
				_grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			}

			// A right-hand pair reuses the row that the left-hand pair before it added, so it
			// always takes the last row definition.
			var rowIndex = _grid.RowDefinitions.Count - 1;
			var columnIndex = isLeft ? 0 : 2;

			_grid.Children_Add(titleLabel, columnIndex, rowIndex);
			_grid.Children_Add(valueLabel, columnIndex + 1, rowIndex);
			// Incremented only after placement, so the parity check above sees how many pairs came
			// before this one.
			_index++;
		}

		protected override void RenderControls()
		{
			base.RenderControls();
			// The grid is added at this element's own index after the base class has rendered.
			Editor.AddElementControls(_elementIndex, _grid);
		}

		protected override void RemoveControls()
		{
			// Takes out the grid first, in the reverse order of RenderControls, and then calls the
			// base class.
			Editor.RemoveElementControls(_grid);
			base.RemoveControls();
		}

		protected override bool IsActive()
		{
			return false;
		}

		public void UpdateWithLayer(ILayer layer)
		{
			// This value comes from the editor's current program, not from the layer argument.
			_programLayersStringLabel.Text = Editor.Program.__Layers;
			_idLabel.Text = layer.Id.ToString();
			_startLabel.Text = layer.Start.ToString();
			_lengthLabel.Text = layer.Length.ToString();
			_speedLabel.Text = layer.Speed.ToString();
			_directionLabel.Text = layer.Direction.ToString();
			// Edge and Fx are cast to int, so the label shows their number rather than a name.
			_edgeLabel.Text = ((int)layer.Edge).ToString();
			_edgeFadeLabel.Text = layer.EdgeFade.ToString();
			_fxLabel.Text = ((int)layer.Fx).ToString();
			_colorCountLabel.Text = layer.ColorCount.ToString();
			_brightnessLabel.Text = layer.Brightness.ToString();
			_fxParamLabel0.Text = layer.FxParam0.ToString();
			_fxParamLabel1.Text = layer.FxParam1.ToString();
			_fxParamLabel2.Text = layer.FxParam2.ToString();
			_fxParamLabel3.Text = layer.FxParam3.ToString();
			_loopLabel.Text = layer.Loop.ToString();
			_repeatLabel.Text = layer.Repeat.ToString();
			_preDelayLabel.Text = layer.PreDelay.ToString();
			_postDelayLabel.Text = layer.PostDelay.ToString();
			// Color slots 0–7 map to RGB1–RGB8. An empty slot shows as an empty string (see
			// GetRGBString).
			_rgbLabel1.Text = GetRGBString(layer.GetColor(0));
			_rgbLabel2.Text = GetRGBString(layer.GetColor(1));
			_rgbLabel3.Text = GetRGBString(layer.GetColor(2));
			_rgbLabel4.Text = GetRGBString(layer.GetColor(3));
			_rgbLabel5.Text = GetRGBString(layer.GetColor(4));
			_rgbLabel6.Text = GetRGBString(layer.GetColor(5));
			_rgbLabel7.Text = GetRGBString(layer.GetColor(6));
			_rgbLabel8.Text = GetRGBString(layer.GetColor(7));
			_stateLabel.Text = layer.State.ToString();
		}

		/// <summary>
		/// Returns "" for a null color. Otherwise it unpacks the packed integer, with red in bits
		/// 16–23, green in bits 8–15 and blue in bits 0–7. For example 0x1E90FF gives "30, 144,
		/// 255".
		/// </summary>
		private static string GetRGBString(TrueColor color)
		{
			if (color is null)
			{
				return "";
			}

			var rgb = color.GetRGBInt();
			var r = (rgb >> 16) & 0xFF;
			var g = (rgb >> 8) & 0xFF;
			var b = rgb & 0xFF;

			return $"{r}, {g}, {b}";
		}
	}
}
