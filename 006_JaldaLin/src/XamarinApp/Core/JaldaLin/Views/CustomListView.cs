/*
 * A list view that tracks touch and scroll state for other code. A touch effect counts presses
 * against releases or cancellations to tell whether a finger is down, and any move marks
 * scrolling. Each Scrolled event stores the offset and hands DisableIsScrolling to Utils.Throttle
 * with the shared cancellation source.
 */
using System;
using System.Threading;
using JalreZo;
namespace JaldaLin
{
    public class CustomListView: Xamarin.Forms.ListView
    {
        CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public double ScrollY { get; private set; }

        private int _pressedCounter;
        private int _releasedCounter;

        /// <summary>
        /// For example, 2 presses and 1 release give true; a cancellation counts as a release.
        /// </summary>
        public bool TouchIsInContact => _pressedCounter > _releasedCounter;

        public bool IsScrolling { get; private set; }

        /// <summary>
        /// Only subclasses can construct it, and it always uses RecycleElement caching.
        /// </summary>
        protected CustomListView() : base(Xamarin.Forms.ListViewCachingStrategy.RecycleElement)
        {
            var listViewTouchEffect = new TouchEffect();
            listViewTouchEffect.TouchAction += HandlerTouchAction;
            Effects.Add(listViewTouchEffect);

            Scrolled += ScrolledHandler;
        }

        private void HandlerTouchAction(object sender, TouchActionEventArgs args)
        {
            if(args.Type == TouchActionType.Pressed)
            {
                _pressedCounter++;
            }

            if(args.Type == TouchActionType.Moved)
            {
                // Only DisableIsScrolling clears this, through the throttled call in
                // ScrolledHandler.
                IsScrolling = true;
            }

            if(args.Type == TouchActionType.Cancelled || args.Type == TouchActionType.Released)
            {
                _releasedCounter++;
            }
        }

        private void ScrolledHandler(object sender, Xamarin.Forms.ScrolledEventArgs e)
        {
            ScrollY = e.ScrollY;

            // The cancellation source is passed by reference, so Utils.Throttle can replace the
            // one this field holds.
            Utils.Throttle(100, ref _cancellationTokenSource, DisableIsScrolling);
        }

        private void DisableIsScrolling()
        {
            IsScrolling = false;
        }
    }
}
