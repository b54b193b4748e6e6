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
        private bool _longPressed;
        private Point _lastMove;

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
                    var pressedAt = _pressedAt = DateTime.Now;
                    _longPressed = false;
                    if (IsLongPressable && LongPress != null) // a finger held still is a long press while it is held
                        Device.StartTimer(TimeSpan.FromMilliseconds(LongPressMilliseconds), () =>
                        {
                            if (!_pressed || _pressedAt != pressedAt || _lastMove.Distance(args.Location) > TapDistance)
                                return false;
                            _longPressed = true;
                            LongPress?.Invoke(args.Location);
                            return false;
                        });
                    _lastMove = args.Location;
                    break;
                case TouchActionType.Moved:
                    _lastMove = args.Location;
                    break;
                case TouchActionType.Released:
                    if (!_pressed)
                        break;
                    _pressed = false;
                    if (args.StartPoint.Distance(args.Location) > TapDistance || _longPressed)
                        break;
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
