/*
 * Shows one selectable colour button per colour of the element's layer, followed by add and remove
 * buttons, all in a single grid row. UpdateFromLayer rebuilds the colour columns from the layer's
 * ColorCount and moves add and remove into the last two columns; the add and remove handlers
 * change the layer first and then rebuild. _selectedColorIndex is shared by every handler and
 * holds the selected button's index, or -1 for none. Selection changes go through
 * ColorButtonClickedHandler, which also refreshes the element's colour selector. Layer edits start
 * only after OnStartLayerChange agrees, and are reported back through OnLayerChanged.
 */
using Selmerel.UI.Forms;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;
using System.Threading.Tasks;

namespace JaldaLin
{
    public class LayerColorsBar : Grid
    {
        /// <summary>
        /// Width of every column, set once in the constructor; for example, a standard height of 40
        /// gives 60.
        /// </summary>
        readonly double ButtonWidth;

        readonly LayerElement _layerElement;
        readonly List<ColorRadioButton> _buttons;
        readonly TextButton _addButton;
        readonly TextButton _removeButton;

        /// <summary>
        /// Index into _buttons of the selected colour, or -1 when nothing is selected;
        /// UpdateFromLayer keeps it below the colour count.
        /// </summary>
        int _selectedColorIndex = -1;


        ILayer Layer
        {
            get
            {
                return _layerElement.Layer;
            }
        }

        public Action ColorButtonClicked { get; set; }

        /// <summary>
        /// Returns null when the index is -1; the debugger break marks the case where the index and
        /// the button's IsSelected disagree.
        /// </summary>
        ColorRadioButton GetSelectedButton()
        {
            if (_selectedColorIndex == -1)
                return null;
            var button = _buttons[_selectedColorIndex];
            if (!button.IsSelected)
                Debugger.Break();
            return button;
        }

        public TrueColor SelectedColor
        {
            get
            {
                return GetSelectedButton()?.SelectedColor;
            }
            // Writes the colour to the selected button and then pushes it into the layer through
            // UpdateColor, so a colour must be selected first.
            set
            {
                var selectedButton = GetSelectedButton();
                if (selectedButton == null)
                    Debugger.Break();
                selectedButton.SelectedColor = value;
                UpdateColor(_selectedColorIndex);
            }
        }

        public LayerColorsBar(LayerElement layerElement)
        {
            _layerElement = layerElement;
            _buttons = new List<ColorRadioButton>();


            ButtonWidth = SelmerelSizes.StandardHeight * 1.5;

            HeightRequest = SelmerelSizes.StandardHeight;
            HorizontalOptions = LayoutOptions.End;
            ColumnSpacing = SelmerelSizes.Spacing;

            //Add and remove buttons
            //Fixed widths
            ColumnDefinitions = new ColumnDefinitionCollection {
            new ColumnDefinition
            {
                Width = ButtonWidth
            },
            new ColumnDefinition
            {
                Width = ButtonWidth
            }
            };
            _addButton = new TextButton()
            {
                Text = "+",
                TextColor = Colors.White,
                HeightRequest = SelmerelSizes.StandardHeight,
                WidthRequest = ButtonWidth,
                HorizontalOptions = LayoutOptions.Start,
            };
            _addButton.Clicked += AddButtonClickedHandler;
            _removeButton = new TextButton()
            {
                Text = "-",
                TextColor = Colors.White,
                HeightRequest = SelmerelSizes.StandardHeight,
                WidthRequest = ButtonWidth,
                HorizontalOptions = LayoutOptions.Start,
            };
            _removeButton.Clicked += RemoveButtonClickedHandler;

            // With no colour buttons yet, add and remove sit in columns 0 and 1; UpdateFromLayer
            // later moves them behind the colour columns.
            Children.Add(_addButton, 0, 0);
            Children.Add(_removeButton, 1, 0);
        }


        /// <summary>
        /// Rebuilds every colour button from the layer. If the count shrank below the selection,
        /// the selection moves to the new last colour; for example, index 3 with 3 colours becomes
        /// 2, and index 0 with 0 colours becomes -1. isInitialization suppresses the Color_Count
        /// notification.
        /// </summary>
        public void UpdateFromLayer(bool isInitialization = false)
        {
            foreach (var button in _buttons)
            {
                // Colour columns always come before the two fixed ones, so removing column 0 once
                // per old button leaves only add and remove.
                ColumnDefinitions.RemoveAt(0);
                button.RemoveFromParent();
            }
            _buttons.Clear();
            var count = Layer.ColorCount;
            if (_selectedColorIndex >= count)
                _selectedColorIndex = count - 1;
            for (var index = 0; index < count; index++)
            {
                // Inserting at Count - 2 keeps add and remove last: with only those two columns,
                // the first colour goes in at 0, then the next at 1, and so on.
                ColumnDefinitions.Insert(ColumnDefinitions.Count - 2, new ColumnDefinition { Width = ButtonWidth });

                var color = Layer.GetColor(index);
                var button = new ColorRadioButton()
                {
                    HeightRequest = HeightRequest = SelmerelSizes.StandardHeight,
                    WidthRequest = ButtonWidth,
                    HorizontalOptions = LayoutOptions.Start,
                    SelectedColor = color,
                    BorderWidth = SelmerelSizes.EffectEditorBorderWidth / 2,
                };
                button.Clicked += ColorButtonClickedHandler;
                if (index == _selectedColorIndex)
                {
                    button.IsSelected = true;
                }
                _buttons.Add(button);
                Children.Add(button, index, 0);
                ColumnDefinitions[index].Width = ButtonWidth;
            }

            Grid.SetColumn(_addButton, ColumnDefinitions.Count - 2);
            Grid.SetColumn(_removeButton, ColumnDefinitions.Count - 1);

            UpdateAddRemoveButtons();

            if (!isInitialization)
            {
                _layerElement.OnLayerChanged(this, LayerParam.Color_Count);
            }
        }

        /// <summary>
        /// Add is enabled only below the layer's maximum colour count, and remove only above its
        /// minimum.
        /// </summary>
        void UpdateAddRemoveButtons()
        {
            _addButton.IsEnabled = _buttons.Count < Layer.MaximumColorCount;
            _removeButton.IsEnabled = _buttons.Count > Layer.MinimumColorCount;
        }

        /// <summary>
        /// Passing EventArgs.Empty makes the click handler select the previous button rather than
        /// toggle it. With the first colour selected, the index stays 0. The count change is
        /// reported once by UpdateFromLayer and again after 400 ms.
        /// </summary>
        async void RemoveButtonClickedHandler(object sender, EventArgs e)
        {
            if (!_layerElement.OnStartLayerChange())
                return;

            Layer.RemoveColor();
            if (_selectedColorIndex > 0)
            {
                var button = _buttons[_selectedColorIndex - 1];
                ColorButtonClickedHandler(button, EventArgs.Empty);
            }
            UpdateFromLayer();
            

            await Task.Delay(400);
            _layerElement.OnLayerChanged(this, LayerParam.Color_Count);
        }

        /// <summary>
        /// Rebuilds first so that the new colour's button exists, then selects it. After 400 ms it
        /// reports the count and the new colour's parameter; for example, with 3 colours now it
        /// reports Color_0 + 2.
        /// </summary>
        async void AddButtonClickedHandler(object sender, EventArgs e)
        {
            if (!_layerElement.OnStartLayerChange())
                return;

            Layer.AddColor();
            UpdateFromLayer();
            var button = _buttons.Last();
            ColorButtonClickedHandler(button, EventArgs.Empty);

            await Task.Delay(400);
            int index = (Layer.ColorCount - 1);
            _layerElement.OnLayerChanged(this, LayerParam.Color_Count);
            _layerElement.OnLayerChanged(this, LayerParam.Color_0 + index);
        }

        /// <summary>
        /// Copies the colour of button index into the layer and reports Color_0 + index, so index
        /// must be a valid button position.
        /// </summary>
        void UpdateColor(int index)
        {
            if (index == -1)
                Debugger.Break();
            var color = _buttons[index].SelectedColor;
            Layer.SetColor(index, color);
            _layerElement.OnLayerChanged(this, LayerParam.Color_0 + index);
        }

        /// <summary>
        /// A null e is a toggle request, which DeselectColor sends: if it targets the selected
        /// button, the selection is cleared. Any non-null e, including the EventArgs.Empty sent by
        /// the add and remove handlers, always selects the button, unselects the previous one and
        /// raises ColorButtonClicked.
        /// </summary>
        void ColorButtonClickedHandler(object sender, EventArgs e = null)
        {
            var button = (ColorRadioButton)sender;

            var index = _buttons.IndexOf(button);
            var selectedButton = GetSelectedButton();
            if (selectedButton == button && e == null)
            {
                button.IsSelected = false;
                _selectedColorIndex = -1;
            }
            else
            {
                if (selectedButton != null)
                {
                    selectedButton.IsSelected = false;
                }
                button.IsSelected = true;
                _selectedColorIndex = index;
                ColorButtonClicked?.Invoke();
            }
            UpdateAddRemoveButtons();

            _layerElement.UpdateColorSelector();
        }

        /// <summary>
        /// Clears the selection by passing the selected button with null EventArgs, which the click
        /// handler treats as toggling it off.
        /// </summary>
        public void DeselectColor()
        {
            var selectedButton = GetSelectedButton();
            if (selectedButton == null)
                return;
            ColorButtonClickedHandler(selectedButton);
        }

    }
}
