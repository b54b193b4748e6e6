using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Builds the touch handling of a view: a TouchEffect with click handlers and, by default handling,
    /// a dimmed view while the finger is down.
    /// </summary>
    public class SelmerelTouch
    {
        private const double PressedOpacity = 0.5;

        private readonly TouchEffect _effect = new TouchEffect();
        private View _view;

        public SelmerelTouch WithDefaultTouchActionHandling()
        {
            _effect.TouchAction += DefaultTouchActionHandler;
            return this;
        }

        public SelmerelTouch AddClickedHandler(Action handler)
        {
            _effect.Clicked += handler;
            return this;
        }

        public SelmerelTouch Attach(View view)
        {
            _view = view;
            view.Effects.Add(_effect);
            return this;
        }

        private void DefaultTouchActionHandler(object sender, TouchActionEventArgs args)
        {
            if (_view == null)
                return;
            if (args.Type == TouchActionType.Pressed)
                _view.Opacity = PressedOpacity;
            else if (args.Type == TouchActionType.Released || args.Type == TouchActionType.Cancelled || args.Type == TouchActionType.Exited)
                _view.Opacity = 1;
        }
    }
}
