using System;

namespace JaldaLin
{
    /// <summary>Reads a Wi-Fi bridge's answer in the login (BridgeService.WebLogin): it asks for the app key, the
    /// API key, or says whether the login succeeded.</summary>
    public static class ControllerLoginResponseParser
    {
        public static ControllerLoginResponse Parse(string response)
        {
            if (string.IsNullOrEmpty(response))
            {
                return ControllerLoginResponse.Unknown;
            }
            var r = response.ToUpperInvariant();
            if (r.Contains("APP_KEY"))
            {
                return ControllerLoginResponse.EnterAppKey;
            }
            if (r.Contains("API_KEY"))
            {
                return ControllerLoginResponse.EnterApiKey;
            }
            if (r.Contains("FAIL") || r.Contains("ERROR"))
            {
                return ControllerLoginResponse.Failure;
            }
            if (r.Contains("OK") || r.Contains("SUCCESS"))
            {
                return ControllerLoginResponse.Success;
            }
            return ControllerLoginResponse.Unknown;
        }
    }
}
