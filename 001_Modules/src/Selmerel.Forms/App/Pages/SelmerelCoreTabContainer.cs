/*
 * Supplies the five core tab pages to the base tab container: index 0 gives lights, 1 targets, 2
 * programs, 3 editor, and 4 brightness. The page is chosen from CurrentTabIndex, and any other
 * value throws.
 */
using System;

namespace JaldaLin
{
    public class SelmerelCoreTabContainer : SelmerelTabContainer
    {
        public SelmerelCoreTabContainer(int length) : base(length)
        {
        }

        protected override SelmerelTab CreateTab(int index)
        {
            switch (CurrentTabIndex)
            {
                case 0:
                    return new LightsTab();
                case 1:
                    return new TargetsTab();
                case 2:
                    return new ProgramsTab();
                case 3:
                    return new EditorTab();
                case 4:
                    return new BrightnessTab();
                default:
                    throw new Exception();
            }
        }
    }
}
