/*
 * Combo box of DMX tables filled from DmxProfileRepository.GetOptions, filtered by ax, fan, strobe
 * and pixel settings. Labels truncate in the middle, so both ends of long names stay visible.
 */
using System;
using System.Collections.Generic;
using Selmerel;
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxTableComboBox : TextComboBox<DmxTable>
    {
        public DmxTableComboBox()
        {
            AutomationId = "dmx_table";
        }

        protected override Label GetView()
        {
            Label textLabel = base.GetView();
            textLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
            return textLabel;
        }

        public bool UpdateData(bool ax, DmxFan fan, DmxStrobe strobe, DmxPixels pixel)
        {
            Dictionary<DmxTable, string> data = DmxProfileRepository.GetOptions(ax, fan, strobe, pixel);
            // A null result leaves the current Data untouched and returns false so the caller can
            // react.
            if (data == null)
                return false;
            Data = data ?? throw new Exception("data is null");
            return true;
        }
    }
}
