using System;

namespace JaldaLin
{
    /// <summary>
    /// A switch with a label whose switch does not toggle itself: a touch on the row goes to the handler, which decides.
    /// </summary>
    public class SwitchWithLabelTouch : SwitchWithLabel
    {
        public SwitchWithLabelTouch(string text, bool toggled, EventHandler<TouchActionEventArgs> handler) : base(text, toggled)
        {
            Switch.InputTransparent = true;
            var touch = new TouchEffect();
            touch.TouchAction += handler;
            Effects.Add(touch);
        }
    }
}
