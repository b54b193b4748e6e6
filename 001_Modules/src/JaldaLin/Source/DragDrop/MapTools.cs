/*
 * Proposes a default map name numbered after the current map count, then shows a text popup so the
 * user can edit it. The edited text is returned on Okay, and null otherwise.
 */
using System;
using System.Threading.Tasks;
namespace JaldaLin
{
    public static class MapTools
    {
        #region Methods
        public static string GenerateMapName()
        {
            // With two maps this gives "Map 3". If Maps is null, the lifted sum is null and the
            // name has no number.
            return string.Format(@"Map {0}", MapService.Instance.Maps?.Count + 1);
        }

        public static async Task<string> GetName(string name = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = GenerateMapName();
            }

            var popup = new TextEntryPopup(true, true)
            {
                Title = "Enter map name",
                Text = name
            };

            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Okay)
            {
                // Any popup result other than Okay counts as a cancel, and the caller gets null.
                return null;
            }

            return popup.Text;
        }
        #endregion
    }
}
