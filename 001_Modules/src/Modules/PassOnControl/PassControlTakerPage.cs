/*
 * Receives a control file from another device and hands it to PassOnControlTaker. While the page
 * is visible it advertises over BLE, and on Android only it also advertises and listens over UDP
 * while holding a multicast lock; OnDisappearing stops all of these again. A UDP callback delivers
 * the whole compressed file at once. BLE sends a length header first and then chunks, which are
 * collected in _buffer until enough have arrived. Both paths end in TakeControl on the main
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Selmerel.Core;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class PassControlTakerPage : SelmerelPage
    {
        private const string TAG = "PassControlLogging/" + nameof(PassControlTakerPage);
        private readonly IPeerAdvertiser _udpAdvertiser;
        private readonly IPeerConfigReceiver _udpReceiver;
        private readonly IPeerAdvertiser _bleAdvertiser;
        private readonly IPeerConfigReceiver _bleReceiver;
        private readonly string _name;
        private readonly SelmerelLabel _status;
        /// <summary>
        /// Chunks of the current BLE transfer, replaced by a new list whenever a length header
        /// arrives.
        /// </summary>
        private List<byte[]> _buffer;
        /// <summary>
        /// Handle from MulticastAcquire, kept so OnDisappearing can release it; it stays null off
        /// Android.
        /// </summary>
        private object _multicastLock;
        private readonly INativeService _nativeService;
        /// <summary>
        /// Announced byte count of the BLE transfer in progress; zero means the next BLE packet is
        /// read as a new length header.
        /// </summary>
        private int _length;
        /// <summary>
        /// Bumped by every appear and disappear, so a delayed OnAppearing can tell that it is
        /// stale.
        /// </summary>
        private int _appearGeneration;

        public PassControlTakerPage()
        {
            _name = DeviceInfo.Model;
            Title = $"Take Control {_name}";

            _buffer = new List<byte[]>();

            _nativeService = SelmerelContainer.Current.Resolve<INativeService>();

            // The UDP sender and receiver share port 40001 and are started only on Android.
            _udpAdvertiser = new UdpPeerSender(_name, 40001);
            _udpReceiver = new UdpPeerReceiver(40001);
            _udpReceiver.ConfigReceived += UdpReceiverOnConfigReceivedHandler;

            // One BLE server object serves as both the advertiser and the receiver.
            var peerServer = new BlePeerServer(_name);
            _bleAdvertiser = peerServer;
            _bleReceiver = peerServer;
            _bleReceiver.ConfigReceived += BleReceiverOnConfigReceived;

            _status = new SelmerelLabel { Text = "Ready to take" };
            SetContent(_status);
        }

        /// <summary>
        /// Runs as async void, so failures in writing, extraction or the takeover are caught and
        /// logged here rather than reaching the caller.
        /// </summary>
        private static async void TakeControl(byte[] bytes)
        {
            Logger.Info(TAG);

            try
            {
                var path = SelmerelFileTools.GetPassOnControlPath(false);
                var zipPath = path + ".gz";

                // The payload is compressed, so it is stored next to the target path with a .gz
                // suffix and then extracted to the path itself.
                File.WriteAllBytes(zipPath, bytes);

                ZipHelper.ExtractFile(zipPath, path);

                // Both hashes are only logged; nothing is checked against them.
                var sourceHash = GetFileHash(path);
                var zipHash = GetFileHash(zipPath);
                Logger.Info(TAG, $"\nsource hash: {sourceHash}\nzip hash: {zipHash}");
                await PassOnControlTaker.TryTakeControl(path);
            }
            catch (Exception ex)
            {
                Logger.Error(TAG, ex);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Logger.Info(TAG);

            // If OnDisappearing or another OnAppearing runs during the one-second delay, the
            // counter moves on and this call returns early, so transports are never started after
            // the page has left.
            var generation = ++_appearGeneration;
            await Task.Delay(1000);
            if (generation != _appearGeneration)
                return;

            _bleAdvertiser.Start();
            if (SystemInfo.Current.IsAndroid)
            {
                _multicastLock = _nativeService.MulticastAcquire();
                _udpAdvertiser.Start();
                _udpReceiver.Start();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Logger.Info(TAG);
            _appearGeneration++;

            _bleAdvertiser.Stop();

            if (SystemInfo.Current.IsAndroid)
            {
                _udpAdvertiser.Stop();
                _udpReceiver.Stop();
                _nativeService.MulticastRelease(_multicastLock);

                _multicastLock = null;
            }
        }

        private void BleReceiverOnConfigReceived(byte[] bytes)
        {
            Logger.Info(TAG);

            var status = string.Empty;

            // incoming transmission is to start
            if (_length == 0)
            {
                // The first four bytes are read as an Int32 in machine byte order; this header
                // packet is not added to the buffer.
                _length = BitConverter.ToInt32(bytes, 0);
                status = $"Receiving started, length: {_length}";

                _buffer = new List<byte[]>();
                _bleAdvertiser.Stop(); // to save traffic
            }

            // for each incoming datapart previously filling is not completed
            else if (_buffer.Count * 20 < _length)
            {
                // Progress assumes every chunk holds 20 bytes, so the chunk count times 20 stands
                // in for the bytes received.
                status = $"received: {_buffer.Count * 20} of {_length}";

                _buffer.Add(bytes);
            }

            // filling is completed
            if (_buffer.Count * 20 >= _length)
            {
                // Example: a length of 50 needs three chunks, because after the third 3 * 20 = 60
                // >= 50. The chunks are joined using their real lengths, and resetting _length
                // makes the next packet a new header.
                var received = CombineArrays(_buffer);
                status = $"Receiving completed: {_buffer.Count * 20} of {received.Length}";
                _length = 0;
                SelmerelMainThread.BeginInvokeOnMainThread(
                    () => TakeControl(received)); // to unblock blue
            }

            Logger.Info(TAG, status);

            // The label is updated through the main thread instead of directly from the receiver
            // callback.
            SelmerelMainThread.BeginInvokeOnMainThread(() => _status.Text = status);
        }

        private static void UdpReceiverOnConfigReceivedHandler(byte[] bytes)
        {
            Logger.Info(TAG);
            // UDP delivers the complete payload in one callback, so it goes to TakeControl without
            // buffering.
            SelmerelMainThread.BeginInvokeOnMainThread(() => TakeControl(bytes));
        }

        private static byte[] CombineArrays(List<byte[]> arrays)
        {
            // The result is sized from the actual chunk lengths, and each chunk is copied in list
            // order at the running offset.
            var combined = new byte[arrays.Sum(a => a.Length)];
            var offset = 0;

            foreach (var arr in arrays)
            {
                Buffer.BlockCopy(arr, 0, combined, offset, arr.Length);
                offset += arr.Length;
            }

            return combined;
        }

        private static string GetFileHash(string path)
        {
            using (var sha1 = new SHA1Managed())
            {
                var content = File.ReadAllBytes(path);
                return Convert.ToBase64String(sha1.ComputeHash(content));
            }
        }
    }
}
