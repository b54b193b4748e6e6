/*
 * Throttles auto-tab changes through GenericThrottler, constructed with 150, and keeps only the
 * newest package for the tab.
 */
namespace JaldaLin
{
    public class CrmxDmxTesterAutoThrottler : GenericThrottler
    {
        private CrmxDmxTesterAutoTab _parent;
        private CrmxDmxTesterAutoThrottlerPackage _package;

        public CrmxDmxTesterAutoThrottler(CrmxDmxTesterAutoTab parent)
            : base(150)
        {
            _parent = parent;
        }

        public void Send(CrmxDmxTesterAutoThrottlerPackage package)
        {
            _package = package;
            base.QueueSend();
        }

        protected override void OnSend()
        {
            // Reads the field when the throttler fires, so a package replaced before then is never
            // forwarded.
            _parent.OnSend(_package.RgbChase, _package.Speed);
        }
    }

    public class CrmxDmxTesterAutoThrottlerPackage
    {
        public bool RgbChase;
        public int Speed;
    }
}
