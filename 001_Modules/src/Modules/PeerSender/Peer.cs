/*
 * View model describing a peer by its name and its Bluetooth and network addresses.
 */
namespace JaldaLin
{
    public class Peer : ViewModelBase
    {
        private string _bluetoothAddress;
        private string _networkAddress;
        /// <summary>
        /// Name is a plain auto-property, while both addresses are set through SetProperty.
        /// </summary>
        public string Name { get; set; }

        public string BluetoothAddress
        {
            get => _bluetoothAddress;
            set => SetProperty(ref _bluetoothAddress, value);
        }

        public string NetworkAddress
        {
            get => _networkAddress;
            set => SetProperty(ref _networkAddress, value);
        }

        public override string ToString() =>
            $"Peer: Name:{Name}, BluetoothAddress:{BluetoothAddress}, NetworkAddress:{NetworkAddress}";
    }
}
