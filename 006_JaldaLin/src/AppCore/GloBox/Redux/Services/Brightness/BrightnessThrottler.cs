/*
 * Throttles brightness changes: each Send overwrites the stored target and value and calls
 * QueueSend on GenericThrottler, built with 150, and OnSend applies whichever package was stored
 * last through MasterBrightnessHelper; a null Target means the master.
 */
namespace JaldaLin
{
    public class BrightnessThrottlerPackage
    {
        public ITarget Target;
        public float Value;
    }

    public class BrightnessThrottler : GenericThrottler
    {
        private BrightnessThrottlerPackage _package;

        public BrightnessThrottler() : base(150)
        {
        }

        public void Send(BrightnessThrottlerPackage package)
        {
            _package = package;
            QueueSend();
        }

        protected override void OnSend()
        {
            var target = _package.Target;
            var value = _package.Value;
            MasterBrightnessHelper.SetMasterOrSubMaster(target, value);
        }
    }
}
