namespace JaldaLin
{
    public enum SelmerelPermission
    {
        Bluetooth,
        BluetoothConnect,
        Location,
        LocationWhenInUse,
        PendantClient,
        PendantAdmin,
        StorageRead,
    }
}
