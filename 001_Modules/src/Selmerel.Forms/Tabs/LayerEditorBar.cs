/*
 * Horizontal scrolling bar with two image buttons that act as a radio group choosing the Effect or
 * Geometry editor for one layer, plus a bar of the layer's colors. A change of editor type is
 * passed to the editor's ToggleEditor. Clicking a color toggles the current editor and switches
 * the group to ColorEditor. The bar also owns a color selector placed at the next element index.
 * It implements IColorHolder by delegating to the colors bar and to the layer element's change
 * gate.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
	public class LayerEditorBar : ContentView, IColorHolder
	{
		private readonly CustomScrollView _scroll;

		private readonly Grid _buttonsGrid;
		private readonly LayerColorsBar _colorBar;
		private readonly RadioGroup<LayerEditorType, IRadioButton> _editorRadioGroup;
		private readonly ColorSelectorElement _colorSelectorElement;
		private LayerElement _layerElement;

		/// <summary>
		/// The color currently picked in the colors bar.
		/// </summary>
		public TrueColor SelectedColor => _colorBar.SelectedColor;

		public LayerEditorType EditorType
		{
			get
			{
				return _editorRadioGroup.Value;
			}
			set
			{
				_editorRadioGroup.Value = value;
			}
		}


		public LayerEditorBar(LayerElement layerElement, int elementIndex)
		{
			_layerElement = layerElement;

			var colorButton = new SelmerelImageButton() { Source = ResourceHelper.GetImageSource("layers_fx_icon.png") };
			var editorButton = new SelmerelImageButton() { Source = ResourceHelper.GetImageSource("layers_geometry_editor.png") };

			_editorRadioGroup = new RadioGroup<LayerEditorType, IRadioButton>
			{
				Buttons = new Dictionary<LayerEditorType, IRadioButton>
				{
					{ LayerEditorType.Effect, colorButton },
					{ LayerEditorType.Geometry, editorButton }
				}
			};

			_editorRadioGroup.ValueChanged += LayerEditorTypeChangedHandler;

			_buttonsGrid = new Grid
			{
				Padding = 0,
				ColumnSpacing = SelmerelSizes.Spacing,
				ColumnDefinitions = new ColumnDefinitionCollection()
			};

			// Two fixed columns for the editor buttons, each 1.5 times the standard height; the
			// star column takes the colors bar.
			_buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = SelmerelSizes.StandardHeight * 1.5 });
			_buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = SelmerelSizes.StandardHeight * 1.5 });
			_buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

			_colorBar = new LayerColorsBar(_layerElement) { ColorButtonClicked = ColorButtonClickedHandler };
			_buttonsGrid.Children_Add(colorButton, 0, 0);
			_buttonsGrid.Children_Add(editorButton, 1, 0);
			_buttonsGrid.Children_Add(_colorBar, 2, 0);

			_scroll = new CustomScrollView
			{
				Padding = 0,
				Orientation = ScrollOrientation.Horizontal, 
				Content = _buttonsGrid
			};

			// Placed at elementIndex + 1, directly after this bar's own element.
			_colorSelectorElement = new ColorSelectorElement(elementIndex + 1, layerElement.Editor, this)
			{
				Spacing = SelmerelSizes.Spacing * 2 + 5,
				ScrollToStartOnRemoved = false
			};

			Content = _scroll;
		}

		public Func<double> ColorSelectorHeight
		{
			get
			{
				return _colorSelectorElement.ColorSelectorHeight;
			}
			set
			{
				_colorSelectorElement.ColorSelectorHeight = value;
			}
		}

		private void LayerEditorTypeChangedHandler(object sender, ValueChangedEventArgsT<LayerEditorType> e)
		{
			// Ignores changes that leave the value the same, and changes to None or ColorEditor;
			// only Effect or Geometry reach ToggleEditor. For example, going from ColorEditor to
			// Geometry first deselects the color, then toggles Geometry.
			if (e.OldValue == e.NewValue  || _editorRadioGroup.Value == LayerEditorType.None ||
			    _editorRadioGroup.Value == LayerEditorType.ColorEditor) return;
			if (e.OldValue == LayerEditorType.ColorEditor)
			{
				_colorBar.DeselectColor();
			}

			_layerElement.Editor.ToggleEditor(_layerElement, _editorRadioGroup.Value);
		}

		private void ColorButtonClickedHandler()
		{
			// Toggles the editor that is active now and then sets ColorEditor. The ValueChanged
			// this raises hits the early return above, so no second toggle happens. Clicks made
			// while ColorEditor is already set do nothing.
			if (_editorRadioGroup.Value != LayerEditorType.ColorEditor)
			{
				_layerElement.Editor.ToggleEditor(_layerElement, _editorRadioGroup.Value);
				_editorRadioGroup.Value = LayerEditorType.ColorEditor;
			}
		}

		public bool CanUpdateColor()
		{
			// Color edits are allowed only when the layer element accepts the start of a change.
			return _layerElement.OnStartLayerChange();
		}

		public void UpdateColor()
		{
			_colorBar.SelectedColor = SelectedColor;
		}

		public void UpdateColorSelector()
		{
			_colorSelectorElement.OnProgramUpdated();
		}

		public void UpdateColorsFromLayer(bool isInitialization)
		{
			_colorBar.UpdateFromLayer(isInitialization);
		}

		public void DeselectColor()
		{
			_colorBar.DeselectColor();
		}

		public async Task ScrollToColorSelector()
		{
			// Waits 100 ms before asking the editor to scroll to the colors bar.
			await Task.Delay(100);
			await _layerElement.Editor.ScrollToControl(_colorBar, false);
		}
	}
}
