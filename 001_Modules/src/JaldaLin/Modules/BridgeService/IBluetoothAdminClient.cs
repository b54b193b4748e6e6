namespace JaldaLin
{
    public interface IBluetoothAdminClient
    {
        void OnControllerAdapterStateChanged(bool on);
    }
}
