using System.IO;

namespace JaldaLin
{
    public static class ProductFirmwareExtensions
    {
        // caller must dispose the returned stream
        public static Stream GetValueStream(this ProductFirmware firmware)
        {
            // A missing value yields a zero-filled 16384-byte stream, not null.
            if (firmware.Value == null)
            {
                return new MemoryStream(new byte[16384]);
            }

            if (firmware.Type.IsResource())
            {
                return ResourceHelper.GetResourceStream(firmware.Value);
            }
            else if (firmware.Type.IsFile())
            {
                return File.OpenRead(firmware.Value);
            }
            else
            {
                // A type that is neither a resource nor a file returns null after a debugger
                // break.
                System.Diagnostics.Debugger.Break();
            }

            return null;
        }
    }

}
