using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class PeripheralDelayedUploadCombobox : TextComboBox<PeripheralFirmwareUploadDelayConfirmation>
    {
        public PeripheralDelayedUploadCombobox()
        {
            Color = SelmerelColors.DarkGrayColor;
            Data = new Dictionary<PeripheralFirmwareUploadDelayConfirmation, string>()
            {
                { PeripheralFirmwareUploadDelayConfirmation.Later, "Later" },
                { PeripheralFirmwareUploadDelayConfirmation.ReminIn1Hour, "Remind in an hour" },
                { PeripheralFirmwareUploadDelayConfirmation.RemindIn24Hours, "Remind in 24 hours" },
            };
        }
    }
}
