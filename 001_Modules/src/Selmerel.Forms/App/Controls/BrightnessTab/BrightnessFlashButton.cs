using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// The flash button of a brightness row: Touched(true) while it is held down, Touched(false) when let go.
    /// </summary>
    public class BrightnessFlashButton : SelmerelImageButton
    {
        private const String TAG = "BrightnessFlashButton";

        private readonly TouchEffect _flashTouch = new TouchEffect();

        public event Action<bool> Touched;

        public BrightnessFlashButton() : base("flash.png", false, false) // its own touch effect only: the platform side reports to the first one
        {
            HeightRequest = SelmerelSizes.StandardHeight;
            _flashTouch.TouchAction += FlashTouchActionHandler;
            Effects.Add(_flashTouch);
        }

        private void FlashTouchActionHandler(object sender, TouchActionEventArgs e)
        {
            if (e.Type == TouchActionType.Pressed)
            {
                Logger.Info(TAG, "pressed");
                Touched?.Invoke(true);
            }
            else if (e.Type == TouchActionType.Released || e.Type == TouchActionType.Cancelled)
            {
                Logger.Info(TAG, "released");
                Touched?.Invoke(false);
            }
        }
    }
}
