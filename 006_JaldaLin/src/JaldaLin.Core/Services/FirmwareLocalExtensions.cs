/*
 * Opens a readable stream over a firmware's value, treating the value as an embedded resource name
 * or as a file path depending on the firmware's type.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class ProductFirmwareExtensions
    {
        public static Stream GetValueStream(this ProductFirmware firmware)
        {
            if (firmware.Type.IsResource())
            {
                return ResourceHelper.GetResourceStream(firmware.Value, false);
            }
            if (firmware.Type.IsFile())
            {
                return File.OpenRead(firmware.Value);
            }
            // Reached when the type is neither a resource nor a file: an attached debugger pauses
            // here and the caller receives null.
            Debugger.Break();
            return null;
        }
    }
}
