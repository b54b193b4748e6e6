/*
 * Base for a two-part button drawn as a grid. Subclasses call Init with a left and a right view
 * and override OnClicked to react to taps. The columns split the width in the ratio 1-PHI : PHI,
 * and OnMeasure makes the height (1-PHI) times the width. While the button is enabled, a
 * TouchEffect on the whole grid turns the background to the accent color during a press. When
 * disabled, clicks and highlights are both ignored.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public abstract partial class GoldButton : Grid
    {
        /// <summary>
        /// On a phone the split is 0.382 : 0.618. A 300-wide button then measures 114.6 high. On
        /// other idioms the split is 0.3 : 0.7.
        /// </summary>
        readonly double PHI = Device.Idiom == TargetIdiom.Phone ? 0.618 : 0.7;

        public bool Enabled { get; set; } = true;

        protected void Init(View left, View right)
        {
            // The right view is made input-transparent so its touches reach the grid's
            // TouchEffect.
            right.InputTransparent = true;

            ColumnSpacing = SelmerelSizes.Spacing;

            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1 - PHI, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(PHI, GridUnitType.Star) });
            Children.Add(left, 0, 0);
            Children.Add(right, 1, 0);
            var touchEffect = new TouchEffect();
            touchEffect.Clicked += TouchEffectClickedHandler;
            touchEffect.TouchAction += TouchEffectTouchActionHandler;
            Effects.Add(touchEffect);
        }

        void TouchEffectClickedHandler()
        {
            if (!Enabled)
            {
                return;
            }
            OnClicked();
        }

        protected virtual void OnClicked()
        {

        }

        void TouchEffectTouchActionHandler(object sender, TouchActionEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }
            switch (e.Type)
            {
                case TouchActionType.Pressed:
                    _backgroundColor = BackgroundColor;
                    BackgroundColor = SelmerelColors.AccentColor;
                    break;
                case TouchActionType.Cancelled:
                case TouchActionType.Released:
                    BackgroundColor = _backgroundColor;
                    break;
            }

            // On Android, a move also restores the saved background.
            if (Device.RuntimePlatform == "Android" && e.Type == TouchActionType.Moved)
            {
                BackgroundColor = _backgroundColor;
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Only the measured width is kept; the height is derived from it. For example, width
            // 200 on a phone gives height 200 × 0.382 = 76.4.
            var request = base.OnMeasure(widthConstraint, heightConstraint).Request;
            var w = request.Width;
            var h = w * (1 - PHI);
            return new SizeRequest(new Size { Width = w, Height = h });
        }
    }
}
