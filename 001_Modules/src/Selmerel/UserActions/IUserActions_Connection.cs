namespace JaldaLin
{
    public interface IUserActions_Connection
    {
        void Connect(string bridgeId);
        void Disconnect(bool offline);
        object GetBridges();
    }
}
