/*
 * Runs a batch of renames through a progress popup and reports whether it ended with Ok. On any
 * other result it shows a generic failure alert before returning false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CoreBluetoothLE;

namespace JaldaLin
{
    public static class LightChangeNameHelper
    {
        public static Task<bool> Run(ILight light, string name)
        {
            var locked = light.NameIsLocked;
            var item = new LightChangeNameItem(light, name, locked, false, 0);
            return Run(new[] { item });
        }

        public static async Task<bool> Run(IEnumerable<LightChangeNameItem> items, bool assistant = false)
        {
            // If no item is enabled, including an empty list, no popup is shown and the result is
            // true.
            var enabled = items.Any(i => i.IsEnabled);

            if (enabled == false)
            {
                return true;
            }

            var popup = new LightChangeNameProgressPopup(items, assistant);
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            var ok = result == PopupResult.Ok;

            if (ok == false)
            {
                await SelmerelNavigation.Current.DisplayAlert(Localization.Current.general_failed);
            }

            return ok;
        }
    }
}
