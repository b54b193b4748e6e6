using System;
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>Developer popup: the Wi-Fi networks the connected bridge sees, as it reports them.</summary>
    public class WifiNetworksPopup : SelmerelPopup
    {
        private const string TAG = "Wifi/WifiNetworksPopup";
        private readonly StackLayout _list;

        public WifiNetworksPopup()
        {
            Title = "WiFi networks";
            _list = new StackLayout { Spacing = 2 };
            Content = new ScrollView { Content = _list };
            AddButton(Localization.Current.general_done, (s, e) => Close());
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            _list.Children.Clear();
            try
            {
                var command = new BoxCommand { IsNoTargetCommand = true };
                command.AddParam(WifiSender.WIFI_NETWORK_LIST);
                var result = await CoreService.Current.Async_SendCommand(WifiSender.WIFI_NETWORK_LIST, command, new CancellationTokenSource(), 3000);
                foreach (var network in result.All(WifiSender.WIFI_NETWORK_LIST))
                {
                    _list.Children.Add(new SelmerelLabel { Text = network });
                }
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
                _list.Children.Add(new SelmerelLabel { Text = e.Message });
            }
        }
    }
}
