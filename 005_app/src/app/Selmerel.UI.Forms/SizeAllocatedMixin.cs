/*
 * Throttles size-allocation notifications. OnSizeAllocated goes through Throttling.Run with the
 * configured delay, and the throttled callback forwards the client's current width and height only
 * when they differ from the last pair it forwarded.
 */
using System.Threading;

namespace JaldaLin
{
    public class SizeAllocatedMixin
    {
        private CancellationTokenSource _cts;
        private readonly ISizeAllocatedMixinClient _client;
        private readonly double _delay;

        private double _width;
        private double _height;

        public SizeAllocatedMixin(ISizeAllocatedMixinClient client, double delay = 20)
        {
            _delay = delay;
            _cts = new CancellationTokenSource();
            _client = client;
        }

        public void OnSizeAllocated()
        {
            // _cts is passed by reference so Throttling.Run can replace the token source between
            // calls.
            Throttling.Run(_delay, ref _cts, OnSizeAllocatedThrottle);
        }

        private void OnSizeAllocatedThrottle()
        {
            var width = _client.Width;
            var height = _client.Height;

            // The stored size starts at 0 by 0, so a first size of exactly 0 by 0 is never
            // forwarded. A repeat of the same size, such as 320 by 480 twice, is skipped.
            if (width == _width && height == _height)
            {
                return;
            }

            _client.OnSizeAllocatedMixin(width, height);

            _width = width;
            _height = height;
        }
    }
}
