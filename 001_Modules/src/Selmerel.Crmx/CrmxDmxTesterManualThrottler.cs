/*
 * Same throttling as the auto tab, but for manual channel edits; it forwards address and value to
 * the manual tab.
 */
namespace JaldaLin
{
    public class CrmxDmxTesterManualThrottler : GenericThrottler
    {
        private CrmxDmxTesterManualTab _parent;
        private CrmxDmxTesterManualThrottlerPackage _package;

        public CrmxDmxTesterManualThrottler(CrmxDmxTesterManualTab parent)
            : base(150)
        {
            _parent = parent;
        }

        public void Send(CrmxDmxTesterManualThrottlerPackage package)
        {
            _package = package;
            base.QueueSend();
        }

        protected override void OnSend()
        {
            // Only the latest address and value stored by Send reach the tab. Edits overwritten
            // before this runs are dropped.
            _parent.OnElementValueChangedThrottled(_package.Address, _package.Value);
        }
    }

    public class CrmxDmxTesterManualThrottlerPackage
    {
        public int Address;
        public int Value;
    }
}
