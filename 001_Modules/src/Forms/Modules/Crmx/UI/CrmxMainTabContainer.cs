/*
 * Builds tabs on demand by index: 0 yields the transmit tab, 1 the receive tab, and any other
 * index throws, so only 0 and 1 are valid.
 */
using System;

namespace JaldaLin
{
    public class CrmxMainTabContainer : SelmerelTabContainer
    {
        public CrmxMainTabContainer(int length) : base (length) {}

        protected override SelmerelTab CreateTab(int index)
        {
            switch (index)
            {
                case 0:
                    return new CrmxMainTxTab();
                    
                case 1:
                    return new CrmxMainRxTab();
                    
                default:
                    throw new Exception();
            }
        }
    }
}
