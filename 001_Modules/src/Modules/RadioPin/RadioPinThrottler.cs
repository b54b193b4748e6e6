/*
 * Sets up GenericThrottler with a 120000 ms interval and exposes its QueueSend as Send.
 */
namespace JaldaLin
{
    public class RadioPinThrottler : GenericThrottler
    {
        public RadioPinThrottler()
            : base(2 * 60 * 1000) // 2min
        {
        }

        public void Send()
        {
            QueueSend();
        }

        protected override void OnSend()
        {
        }
    }
}
