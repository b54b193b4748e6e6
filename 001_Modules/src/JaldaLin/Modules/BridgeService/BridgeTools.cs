using System.Threading.Tasks;

namespace JaldaLin
{
    public static class BridgeTools
    {
        /// <summary>Asks the user for the app pairing PIN a SelmerelBox shows; null or empty when cancelled.</summary>
        public static Task<string> DisplaySelmerelBoxAppPairingPinPrompt()
        {
            return SelmerelNavigation.Current.DisplayPromptAsync("SelmerelBox", "Enter the app pairing PIN of your SelmerelBox");
        }
    }
}
