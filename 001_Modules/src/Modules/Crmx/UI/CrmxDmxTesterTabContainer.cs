/*
 * Builds the DMX tester tabs on request from the base container. Index 0 gives the manual tab and
 * index 1 the auto tab, both tied to the parent popup, and any other index throws.
 */
using System;

namespace JaldaLin
{
    public class CrmxDmxTesterTabContainer : SelmerelTabContainer
    {
        private CrmxDmxTesterPopup _parent;

        public CrmxDmxTesterTabContainer(CrmxDmxTesterPopup parent, int length) : base(length)
        {
            _parent = parent;
        }

        protected override SelmerelTab CreateTab(int index)
        {
            switch (index)
            {
                case 0:
                    return new CrmxDmxTesterManualTab(_parent);
                case 1:
                    return new CrmxDmxTesterAutoTab(_parent);
            }
            throw new Exception();
        }
    }
}
