namespace JaldaLin
{
    // Outcome of the bridge's last attempt to join a Wi-Fi network as a station.
    public enum wifi_sta_error_e : byte
    {
        WIFI_OK,
        WIFI_FAIL
    }
}
