/*
 * Overlays a horizontal and a vertical scroll indicator on a parent grid; each is a bar drawn over
 * a darker track. Update shows an indicator only when the visible fraction of the canvas lies
 * strictly between 0 and 1. It sizes the bar to that fraction of the track and moves it according
 * to the canvas translation. All four views sit in cell 0,0 and are placed by their alignment and
 * margins.
 */
using System.Drawing;
using Selmerel.UI.Forms;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace JaldaLin
{
    public class CanvasScrollers
    {
        /// <summary>
        /// Bar thickness in device-independent units; it is also the base for the margins and for
        /// the track insets.
        /// </summary>
        private const float SCROLL_SIZE = 8;
        private readonly BoxView _hBar;
        private readonly BoxView _hBackground;
        private readonly BoxView _vBar;
        private readonly BoxView _vBackground;
            
        //[Scroll views]
        public CanvasScrollers(Grid parent)
        {
            float s = SCROLL_SIZE;
            float m = s * 2;
            _hBar = new ScrollBoxView
            {
                Margin = new Thickness(0, s),
                HeightRequest = s,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Start,
            };

            // The track is inset by 2s at each end, which matches the 2s offset added to the bar's
            // translation.
            _hBackground = new ScrollBoxView
            {
                Margin = new Thickness(m, s),
                HeightRequest = s,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
            };
            
            // The track is added before the bar so the bar is drawn on top of it.
            parent.Children_Add(_hBackground, 0, 0);
            parent.Children_Add(_hBar, 0, 0);
            
            _vBar = new ScrollBoxView
            {
                Margin = new Thickness(s, 0),
                WidthRequest = s,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
            };

            _vBackground = new ScrollBoxView()
            {
                Margin = new Thickness(s, m),
                WidthRequest = s,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Fill,
            };

            parent.Children_Add(_vBackground, 0, 0);
            parent.Children_Add(_vBar, 0, 0);
            
            ScrollColor = Colors.Gray;
        }

        public Color ScrollColor
        {
            set
            {
                const float factor = 0.5f;
                // The track colour is the bar colour at half intensity in each channel; gray
                // therefore gives a darker gray track.
                var back = new Color(value.R * factor, value.G * factor, value.B * factor);
                _hBar.Color = value;
                _hBackground.Color = back;
                _vBar.Color = value;
                _vBackground.Color = back;
            }
        }

        public void Update(double width, double height, float rx, float ry, PointF t)
        {
            //[Show scroll views]
            bool hVisible = (rx < 1 && rx > 0);
            // A ratio of 1 or more means the canvas fits on that axis; opacity 0 hides the bar and
            // its track without removing them.
            bool vVisible = (ry < 1 && ry > 0);
            int hVisibleInt = hVisible ? 1 : 0;
            int vVisibleInt = vVisible ? 1 : 0;
            _hBar.Opacity = _hBackground.Opacity = hVisibleInt;
            _vBar.Opacity = _vBackground.Opacity = vVisibleInt;

            //[Update position and size]
            const float s = SCROLL_SIZE;
            var density = CanvasView.Density;
            // Example: width 800 with s 8 gives 832 / 800 = 1.04, which shrinks the bar offset
            // slightly.
            double scaleX = (width + s * 4f) / width;
            double scaleY = (height + s * 4f) / height;
            if (hVisible)
            {
                // Track length is width / density - 4s. Example: width 800, density 2 and ratio
                // 0.5 give (400 - 32) * 0.5 = 184. The offset scales the negative translation by
                // the ratio and adds 2s.
                _hBar.WidthRequest = (width / density - s * 4) * rx;
                _hBar.TranslationX = -t.X * rx / density / scaleX + s * 2.0;
            }

            if (vVisible)
            {
                _vBar.HeightRequest = (height / density - s * 4) * ry;
                _vBar.TranslationY = -t.Y * ry / density / scaleY + s * 2.0;
            }
        }

        private class ScrollBoxView : BoxView
        {
            public ScrollBoxView()
            {
                CornerRadius = 4;
            }
        }
    }
}
