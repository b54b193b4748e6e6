using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Touch tracking on a view: the platform effect (TouchEffectPlatform) reports the raw touches through
    /// OnTouchAction; a short touch that stays within TapDistance is a click/tap, a held one a long press.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        private const String TAG = "TouchEffect";
        public const int LongPressMilliseconds = 500;

        private DateTime _pressedAt;
        private bool _pressed;

        public bool Capture { get; set; }
        public bool IsLongPressable { get; set; }
        public bool LockParentScroll { get; set; }
        public double TapDistance { get; set; } = 20;

        public event EventHandler<TouchActionEventArgs> TouchAction;
        public event Action Clicked;
        public event Action<Point> Tapped;
        public event Action<Point> LongPress;

        public TouchEffect() : this(false)
        {
        }

        public TouchEffect(bool isLongPressable) : base("JaldaLin.TouchEffectPlatform")
        {
            IsLongPressable = isLongPressable;
        }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    _pressed = true;
                    _pressedAt = DateTime.Now;
                    break;
                case TouchActionType.Released:
                    if (!_pressed)
                        break;
                    _pressed = false;
                    if (args.StartPoint.Distance(args.Location) > TapDistance)
                        break;
                    if (IsLongPressable && LongPress != null && (DateTime.Now - _pressedAt).TotalMilliseconds >= LongPressMilliseconds)
                        LongPress.Invoke(args.Location);
                    else
                    {
                        Tapped?.Invoke(args.Location);
                        Clicked?.Invoke();
                    }
                    break;
                case TouchActionType.Cancelled:
                case TouchActionType.Exited:
                    _pressed = false;
                    break;
            }
        }

        public void InvokeClick()
        {
            Logger.Info(TAG, "InvokeClick");
            Clicked?.Invoke();
        }
    }
}
