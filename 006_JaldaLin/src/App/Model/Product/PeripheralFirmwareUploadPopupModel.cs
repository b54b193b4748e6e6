/*
 * Builds labelled firmware choices for a product. GetTextAndVersions reads the latest, last and
 * custom versions from the product's firmware list. It wraps each non-null one with a display text
 * in a FirmwareVersionActions holder, and a slot stays null when its version is missing.
 */
namespace JaldaLin
{
    public static class FirmwareUpdateVersionsHelper
    {
        public static FirmwareVersionActions GetTextAndVersions(Product product)
        {
            var texts = product.Firmwares;

            var latest = texts.GetLatest();
            var last = texts.GetLast();
            var custom = texts.GetCustom();

            var result = new FirmwareVersionActions();

            // Each slot is filled only for a non-null version; for example, a latest version whose
            // string form is 2.1 gives the text "Update to latest 2.1".
            if (latest != null)
            {
                result.Latest = new FirmwareVersionAndText()
                {
                    Text = string.Format("Update to latest {0}", latest),
                    Version = latest
                };
            }

            if (last != null)
            {
                result.Last = new FirmwareVersionAndText()
                {
                    Text = string.Format("Downgrade last {0}", last),
                    Version = last
                };
            }

            if (custom != null)
            {
                result.Custom = new FirmwareVersionAndText()
                {
                    Text = string.Format("Update to custom {0}", custom),
                    Version = custom
                };
            }

            return result;
        }
    }

    public class FirmwareVersionActions
    {
        public FirmwareVersionAndText Latest;
        public FirmwareVersionAndText Last;
        public FirmwareVersionAndText Custom;
    }

    public class FirmwareVersionAndText
    {
        public FirmwareVersion Version { get; set; }
        public string Text { get; set; }
    }
}
