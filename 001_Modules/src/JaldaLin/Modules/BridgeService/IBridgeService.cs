namespace JaldaLin
{
    public interface IBridgeService
    {
        void Send(string request);

        void OnBridgeBatteryInfoReceived(int batteryLevel, bool isCharging);
    }
}
