namespace JaldaLin
{
    public interface IControllerClient
    {
        void OnResponse(string response);

        void OnPeripheralDisconnected(bool offline);
    }
}
