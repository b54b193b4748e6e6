using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>One phone found to give control to (Peer): its name and a button for each way to reach it.</summary>
    public class PeerView : StackLayout
    {
        private readonly SelmerelLabel _name;
        private readonly SelmerelButton _ble;
        private readonly SelmerelButton _udp;
        private Peer _peer;

        public ICommand SendBleCommand { get; set; }

        public ICommand SendUdpCommand { get; set; }

        public PeerView()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = SelmerelSizes.Spacing;
            _name = new SelmerelLabel { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center };
            _ble = new SelmerelButton { Text = "Bluetooth", IsVisible = false };
            _udp = new SelmerelButton { Text = "WIFI", IsVisible = false };
            _ble.Clicked += (s, e) => SendBleCommand?.Execute(_peer?.BluetoothAddress);
            _udp.Clicked += (s, e) => SendUdpCommand?.Execute(_peer?.NetworkAddress);
            Children.Add(_name);
            Children.Add(_ble);
            Children.Add(_udp);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_peer != null)
            {
                _peer.PropertyChanged -= PeerPropertyChangedHandler;
            }
            _peer = BindingContext as Peer;
            if (_peer != null)
            {
                _peer.PropertyChanged += PeerPropertyChangedHandler;
            }
            Update();
        }

        private void PeerPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            SelmerelMainThread.BeginInvokeOnMainThread(Update);
        }

        private void Update()
        {
            _name.Text = _peer?.Name;
            _ble.IsVisible = !string.IsNullOrEmpty(_peer?.BluetoothAddress);
            _udp.IsVisible = !string.IsNullOrEmpty(_peer?.NetworkAddress);
        }
    }
}
