/*
 * An image inside a padded grid that works as a radio button: a tap anywhere on it invokes
 * Clicked, and IsSelected shows the selection through the grid's background.
 */
using System;
using Selmerel.UI.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayerEffectRadioButton : Grid, IRadioButton
    {
        readonly Image _image;

        public Action Clicked;

        public ImageSource Source
        {
            set
            {
                _image.Source = value;
            }
        }

        bool _isSelected;


        public LayerEffectRadioButton()
        {
            Padding = 2;
            BackgroundColor = Colors.Transparent;

            _image = new Image()
            {
                BackgroundColor = SelmerelColors.DarkGrayColor,
            };
            Children.Add(_image);


            var recognizer = new TapGestureRecognizer();
            recognizer.Tapped += TapGestureTappedHandler;
            GestureRecognizers.Add(recognizer);
        }

        void TapGestureTappedHandler(object sender, EventArgs e)
        {
            Clicked?.Invoke();
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // The image keeps its own dark gray background, so the accent colour shows only in
                // the 2-unit padding around it.
                BackgroundColor = _isSelected ? SelmerelColors.AccentColor : Colors.Transparent;
            }
        }
    }
}
