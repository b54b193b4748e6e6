/*
 * A page that gives control to another device by sending it a compressed backup. When the page
 * appears, it writes a backup to the pass-on-control path. On Android with Wi-Fi, it also holds a
 * multicast lock while a UDP receiver listens for peers. Peers found by the UDP or BLE scanner are
 * merged by name into the Peers list that the collection view shows. A peer's BLE or UDP command,
 * or the manual button, gzips the backup, puts a 20-byte length header in front of it and hands it
 * to the matching sender.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class PassControlGiverPage : SelmerelPage
    {
        private const string TAG = "PassControlLogging/PassControlGiverPage";

        private readonly IPeerScanner _udpScanner;
        private readonly IPeerConfigSender _udpSender;
        private ObservableCollection<Peer> Peers { get; }

        private readonly IPeerScanner _bleScanner;
        private readonly IPeerConfigSender _bleSender;

        private bool _isSending;
        private object _multicastLock;
        private bool _isAppeared;
        private readonly INativeService _nativeService;

        private readonly SelmerelLabel _status;

        /// <summary>
        /// Setting IsSending also rewrites the status label. Every send path sets it inside
        /// try/finally, so the label returns to "Scanning" even when sending throws.
        /// </summary>
        private bool IsSending
        {
            get { return _isSending; }
            set
            {
                _isSending = value;
                _status.Text = value ? "Sending..." : "Scanning";
            }
        }

        public PassControlGiverPage ()
        {
            Title = "Give Control";

            _nativeService = SelmerelContainer.Current.Resolve<INativeService>();

            Peers = new ObservableCollection<Peer>();

            // The UDP receiver and the UDP sender share port 40001. Both scanners feed
            // DiscoveredHandler, so one peer can gain both a network address and a Bluetooth
            // address.
            _udpScanner = new UdpPeerReceiver(40001);
            _udpScanner.Discovered += DiscoveredHandler;

            _udpSender = new UdpConfigSender(40001);

            _bleScanner = new BlePeerScanner();
            _bleScanner.Discovered += DiscoveredHandler;

            _bleSender = new BlePeerSender();

            var clearButton = new SelmerelButton
            {
                IsVisible = SystemInfo.Current.DeveloperMode,
                Text = "Clear",
                Padding = new Thickness(SelmerelSizes.Spacing, 0),
                HorizontalOptions = LayoutOptions.End,
            };

            clearButton.Clicked += ClearClickedHandler;

            _status = new SelmerelLabel
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = "Scanning..."
            };

            var manualButton = new SelmerelButton
            {
                Padding = new Thickness(SelmerelSizes.Spacing, 0),
                HorizontalOptions = LayoutOptions.End,
                IsVisible = SystemInfo.Current.IsAndroid,
                Text = "Manual connect",
            };

            manualButton.Clicked += ManualClickedHandler;

            var collectionView = new CollectionView
            {
                Header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    Spacing = SelmerelSizes.Spacing,
                    Children = {_status, manualButton, clearButton}
                },

                ItemsSource = Peers,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    ItemSpacing = SelmerelSizes.Spacing
                },

                ItemTemplate = new DataTemplate(() => new PeerView
                {
                    SendBleCommand = new Command<string>(SendBlePacketHandler),
                    SendUdpCommand = new Command<string>(SendUdpPacketHandler)
                })
            };

            SetContent(collectionView);

            var shareButton = new ToolbarButton(ToolbarButton.Type.Share);
            shareButton.Clicked += ShareClickedHandler;
            AddNavigationBarItem(shareButton);
        }

        protected override async void OnAppearing ()
        {
            base.OnAppearing();
            _isAppeared = true;

            // After the backup and the delay, _isAppeared is checked again. If OnDisappearing ran
            // in the meantime, the UDP scan and the multicast lock are not started.
            await CreateBackup();

            await Task.Delay(1000);

            if (!_isAppeared)
            {
                return;
            }

            if (SystemInfo.Current.IsAndroid)
            {
                if (SelmerelNetworkInfo.IsWiFiAvalable())
                {
                    // The lock stays in _multicastLock until OnDisappearing releases it. On
                    // Android without Wi-Fi, neither the lock nor the scan is started.
                    _multicastLock = _nativeService.MulticastAcquire();
                    _udpScanner.Start();
                }
            }
        }

        protected override void OnDisappearing ()
        {
            base.OnDisappearing();
            _isAppeared = false;

            Logger.Info(TAG);

            // Only Android acquires the lock and starts the UDP scan, so other platforms have
            // nothing to stop here.
            if (!SystemInfo.Current.IsAndroid)
            {
                return;
            }

            _udpScanner?.Stop();
            _nativeService?.MulticastRelease(_multicastLock);
            _multicastLock = null;
        }

        private async void ShareClickedHandler ()
        {
            await FileTransferHelper.ShareFile(SelmerelFileTools.GetPassOnControlPath(true), "Give Control");
        }

        private async void ManualClickedHandler (object sender, EventArgs e)
        {
            Logger.Info(TAG);

            // The text the user enters is passed unchanged to the UDP sender as the destination.
            var address = await SelmerelNavigation.Current.DisplayPromptAsync("Manual IP address", "Enter devices address", "192.168.1.1");

            try
            {
                IsSending = true;
                var sendData = GetSendBackupData();
                await _udpSender.Send(address, sendData);
            }
            catch (Exception exception)
            {
                Logger.Error(exception.Message);
                await SelmerelNavigation.Current.DisplayAlert(exception.Message);
            }
            finally
            {
                IsSending = false;
            }
        }

        private void ClearClickedHandler (object sender, EventArgs e)
        {
            Logger.Info(TAG);
            Peers?.Clear();
        }

        private void DiscoveredHandler (Peer peer)
        {
            // Peers are matched by Name only. If the incoming peer has a non-empty
            // BluetoothAddress, it counts as a BLE sighting and only that address is updated.
            // Otherwise its NetworkAddress is copied over, even when that value is empty.
            var existing = Peers.FirstOrDefault(p => p.Name.Equals(peer.Name));
            if (existing != null)
            {
                if (!string.IsNullOrEmpty(peer.BluetoothAddress))
                {
                    existing.BluetoothAddress = peer.BluetoothAddress;
                    return;
                }

                existing.NetworkAddress = peer.NetworkAddress;
                return;
            }

            // New peers are added on the main thread because Peers is the collection view's
            // ItemsSource.
            SelmerelMainThread.BeginInvokeOnMainThread(() => { Peers.Add(peer); });
        }

        private async Task CreateBackup ()
        {
            try
            {
                // If creating the backup fails, the error is shown to the user and the page is
                // popped.
                BackupManager.CreateBackup(SelmerelFileTools.GetPassOnControlPath(true),
                    "Pass On Control", true, false);

            }
            catch (Exception exception)
            {
                Logger.Error(exception.Message);
                await SelmerelNavigation.Current.DisplayAlert(exception.Message);
                await SelmerelNavigation.Current.PopAsync();
            }
        }

        private static byte[] GetSendBackupData ()
        {
            Logger.Info(TAG);

            var sourcePath = SelmerelFileTools.GetPassOnControlPath(true);
            // The compressed copy is written next to the source with a .gz suffix, and its bytes,
            // not the source's, are what gets sent.
            var zipPath = sourcePath + ".gz";

            try
            {
                ZipHelper.CompressFile(sourcePath, zipPath);

                var zipBytes = File.ReadAllBytes(zipPath);
                // Both SHA-1 hashes are only logged, so the sent archive can be compared with its
                // source; they are not part of the payload.
                var zipBackupHash = GetFileHash(zipPath);
                var fileBackupHash = GetFileHash(sourcePath);
                Logger.Info(TAG, "\n" +
                                 "source hash: " + fileBackupHash + "\n" +
                                 "zip hash: " + zipBackupHash);

                return CreateByteArray(zipBytes);
            }
            catch (Exception exception)
            {
                Logger.Error(exception.Message);
                // Any failure yields null, and the callers pass that null on to the sender
                // unchanged.
                return null;
            }
        }

        private async void SendUdpPacketHandler (string address)
        {
            // A second tap while a send is running is ignored.
            if (IsSending)
            {
                return;
            }

            Logger.Info(TAG);

            try
            {
                IsSending = true;
                var sendData = GetSendBackupData();

                await _udpSender.Send(address, sendData);
            }
            catch (Exception exception)
            {
                Logger.Error(exception.Message);
                await SelmerelNavigation.Current.DisplayAlert(exception.Message);
            }
            finally
            {
                IsSending = false;
            }
        }

        private async void SendBlePacketHandler (string address)
        {
            if (IsSending)
            {
                return;
            }

            Logger.Info(TAG);

            try
            {
                IsSending = true;
                var sendData = GetSendBackupData();
                await _bleSender.Send(address, sendData);
            }
            catch (Exception exception)
            {
                Logger.Error(exception.Message);
                await SelmerelNavigation.Current.DisplayAlert(exception.Message);
            }
            finally
            {
                IsSending = false;
            }
        }

        /// <summary>
        /// Builds the wire format: a 20-byte header, then the payload. The header's first bytes
        /// hold the payload length as produced by BitConverter (4 bytes for an int, in platform
        /// byte order), and the rest of the header is zero. For 100 bytes of data, the result is
        /// 120 bytes: bytes 0-3 hold 100, bytes 4-19 are zero, and bytes 20-119 are the data.
        /// </summary>
        private static byte[] CreateByteArray (byte[] data)
        {
            var lengthBytes = BitConverter.GetBytes(data.Length);

            var chunkSize = 20;

            var totalSize = data.Length + chunkSize;

            var array = new byte[totalSize];

            Array.Copy(lengthBytes, 0, array, 0, lengthBytes.Length);

            Array.Copy(data, 0, array, chunkSize, data.Length);

            Logger.Info(TAG, $"taker chunk size:{chunkSize}\n" +
                                    $"chunk size array length: {lengthBytes.Length}\n" +
                                    $"result array size: {array.Length}");

            return array;
        }

        /// <summary>
        /// Returns the Base64 form of the SHA-1 digest of the whole file, which is read fully into
        /// memory.
        /// </summary>
        private static string GetFileHash (string path)
        {
            using (var sha1Managed = new SHA1Managed())
            {
                var file = File.ReadAllBytes(path);
                return Convert.ToBase64String(sha1Managed.ComputeHash(file));
            }
        }
    }
}
