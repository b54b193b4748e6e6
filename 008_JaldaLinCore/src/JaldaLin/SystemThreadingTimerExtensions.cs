using System.Threading;

namespace JaldaLin
{
    public static class SystemThreadingTimerExtensions
    {
        public static void Change(Timer timer, int dueTime, int period)
        {
            timer.Change(dueTime, period);
        }

        public static void Stop(this Timer timer)
        {
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }
}
