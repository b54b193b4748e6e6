/*
 * Shows the coexistence channel picker in a popup, seeded from a blacklist byte array. The
 * constructor decodes the bytes into the view's model, marks the channels in a fixed mask as
 * banned, and derives each Wi-Fi band's flag from its channels. GetResults re-encodes the edited
 * channel flags, and the Ok and Cancel handlers record PopupResult before closing. RefreshView
 * rebuilds the button row whenever the Wi-Fi state may have changed.
 */
using System;
using System.Linq;
using Selmerel.Core;
using Selmerel.UI.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxCoexistenceSettingsPopup : CrmxBasePopup
    {
        private readonly CrmxCanvasView _view;
        private readonly CanvasGrid _grid;

        public CrmxCoexistenceSettingsPopup(byte[] input)
        {
            Title = Localization.Current.todo_crmx_coexistence_settings;

            _view = new CrmxCanvasView();

            // input must hold at least 11 bytes, because bits up to index 80 are read below.
            var bits = CrmxTools.BlacklistFromBytes(input);
            var input2 = new byte[]
            {
                0x1c,
                0, 0,
                0x1f,
                0, 0, 0, 0, 0,
                0xc0,
                0x01
            };
            var mask = CrmxTools.BlacklistFromBytes(input2);
            // Bit i maps to channel i - 2, so bits 2 to 80 cover all 79 channels. Banned channels
            // are forced to blocked whatever the input says.
            for (int i = 2; i < 81; i++)
            {
                var value = bits[i];
                var ch = _view.Model.BlockedChannels[i - 2];
                ch.Banned = mask[i];
                ch.Blocked = ch.Banned || value;
            }
            foreach (var wifi in _view.Model.WifiChannels)
            {
                var data = _view.Model.FindChannelsByWifiChannel(wifi);
                wifi.Blocked = data.All(c => c.Blocked);
            }

            _grid = new CanvasGrid(_view);
            _grid.HeightRequest = SelmerelSizes.ScreenHeight * 0.5;

            var content = new Grid();
            // On a virtual device, a second row with minus and plus buttons changes the zoom
            // through the grid.
            if (SystemInfo.Current.VirtualDevice)
            {
                content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var stack = new StackLayout { Orientation = StackOrientation.Horizontal };
                var btnMinus = new Button { Text = "-" };
                var btnPlus = new Button { Text = "+" };
                btnMinus.Clicked += (a, b) => { _grid.ChangeScale(false); };
                btnPlus.Clicked += (a, b) => { _grid.ChangeScale(true); };
                stack.Children.Add(btnMinus);
                stack.Children.Add(btnPlus);
                content.Children.Add(stack, 0, 1);
            }
            content.Children.Add(_grid, 0, 0);
            
            Content = content;
            
            RefreshView();
        }

        private void RefreshView()
        {
            ClearButtons();
            AddButton(Localization.Current.general_ok, OkHandler);
            // The disable button appears only while the bridge reports a configured Wi-Fi mode
            // other than off.
            if (BridgeData.Current.IsArtWifi() && (BridgeData.Current.CurrentBridge.Runtime.WifiStatus.GetConfiguredMode() != WifiMode.Off))
            {
                AddButton(LocalizationTodo.TODO("Disable WIFI"), DisableWifiHandler);
            }
            AddButton(Localization.Current.general_cancel, CancelHandler);
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        private void OkHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Ok;
            Close();
        }

        private async void DisableWifiHandler(object sender, EventArgs e)
        {
            var connectedWifi = (BridgeData.Current.CurrentBridge.LastConnectionMethod == BridgeConnectionMethod.Wifi);
            if (connectedWifi)
            {
                var msg = LocalizationTodo.TODO("You will be connected via bluetooth instead. Are you sure?");
                if (!await SelmerelNavigation.Current.DisplayConfirmationAlert(msg))
                {
                    return;
                }
            }
            // Over a Wi-Fi link, the service is set offline before the off command is sent.
            // Declining the prompt leaves everything unchanged.
            if (connectedWifi)
            {
                BridgeService.Current.SetOffline(true);
            }
            WifiSender.SendControlCommand(WifiMode.Off);
            // Rebuilding the buttons drops the disable button once the configured mode reads off.
            RefreshView();
        }

        public byte[] GetResults()
        {
            var list = _view.Model.BlockedChannels;
            // 81 bits encode to 11 bytes, the length BlackList_1508 requires. Bits 0 and 1 have no
            // channel and are fixed to false and true.
            var input = new bool[81];
            input[0] = false;
            input[1] = true;
            for (int i = 2; i < 81; i++)
            {
                var ch = list[i - 2];
                input[i] = ch.Blocked;
            }

            return CrmxTools.BlacklistToBytes(input);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Forces the grid to redraw each time the popup appears.
            _grid.Invalidate();
        }
    }
}
