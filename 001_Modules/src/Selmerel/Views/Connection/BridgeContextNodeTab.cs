/*
 * Shows and edits a bridge's DMX node protocol settings: switches for Art-Net and sACN with their
 * status text, the CRMX output power and the node universe. Refresh requests the universe number,
 * then reads Bridge.Runtime.NodeStatus and stores the reported protocol flags in a small cache,
 * which UpdateView renders. Toggling either switch writes both switch states into the cache, sends
 * the combined protocol mask and redraws. The cache is created by the first Refresh that
 * completes, so UpdateView needs such a Refresh to have run. When the base reports Legacy, the
 * constructor builds no controls and Refresh returns at once.
 */
using System;
using System.Threading;

using Xamarin.Forms;

namespace JaldaLin
{
    public class BridgeContextNodeTab : BridgeContextTab
    {
        const string TAG = "Connection/BridgeContextNodeTab";

        /// <summary>
        /// Null until the first Refresh completes; after that it holds the protocol values shown by
        /// the switches.
        /// </summary>
        private Cache _cache;
        private ushort _universe;
        private readonly SwitchButton _artnet;
        private readonly ElementGridRow _artnetStatusRow;
        private readonly SelmerelLabel _artnetStatus;
        private readonly SwitchButton _sacn;
        private readonly ElementGridRow _sacnStatusRow;
        private readonly SelmerelLabel _sacnStatus;
        private readonly SelmerelLabel _crmxPowerStatus;
        private readonly SelmerelLabel _universeStatus;
        private readonly SelmerelLabel _indicatorsStatus;
        private readonly SelmerelLabel _addressStatus;
        /// <summary>
        /// Source for the universe request in flight; it is cancelled when a new Refresh starts or
        /// when the tab disappears.
        /// </summary>
        private CancellationTokenSource _refreshCts;

        public BridgeContextNodeTab(BridgeContextPopup2 popup, Bridge bridge)
            :base(popup, bridge, true)
        {
            // Legacy bridges return before any control is created, so every control field stays
            // null for them.
            if (Legacy)
            {
                return;
            }

            var grid = new ElementGrid(20, 4);
            grid.Padding = SelmerelSizes.Spacing;
            var row = 0;

            var artnetLabel = new MyLabel("Artnet");
            _artnet = new SwitchButton();
            _artnet.Toggled += ProtocolToggledHandler;
            grid.AddElementControls(row++, artnetLabel, _artnet);

            var artnetStatusLabel = new MyLabel("Artnet Status");
            _artnetStatus = new SelmerelLabel();
            // The status rows are kept so UpdateView can set their visibility.
            _artnetStatusRow = grid.AddElementControls(row++, artnetStatusLabel, _artnetStatus);

            var sacnLabel = new MyLabel("sACN");
            _sacn = new SwitchButton();
            _sacn.Toggled += ProtocolToggledHandler;
            grid.AddElementControls(row++, sacnLabel, _sacn);

            var sacnStatusLabel = new MyLabel("sACN Status");
            _sacnStatus = new SelmerelLabel();
            _sacnStatusRow = grid.AddElementControls(row++, sacnStatusLabel, _sacnStatus);

            var crmxPowerLabel = new MyLabel("CRMX current output power");
            _crmxPowerStatus = new SelmerelLabel();
            grid.AddElementControls(row++, crmxPowerLabel, _crmxPowerStatus);

            var universeLabel = new MyLabel("DMX Node universe ");
            _universeStatus = new SelmerelLabel();
            grid.AddElementControls(row++, universeLabel, _universeStatus);

            var scroll = new ScrollView();
            scroll.HeightRequest = SelmerelSizes.ScreenHeight * 0.5;
            scroll.Content = grid;
            Content = scroll;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Logger.Info(TAG, $"", nameof(OnAppearing));
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            Logger.Info(TAG, $"", nameof(OnDisappearing));
            _refreshCts?.Cancel();
        }

        public override async void Refresh()
        {
            Logger.Info(TAG, $"", nameof(Refresh));

            if (Legacy)
            {
                return;
            }

            try
            {
                // Cancels any earlier request still waiting, so only the newest Refresh goes on.
                _refreshCts?.Cancel();
                _refreshCts = new CancellationTokenSource();
                // A cancelled or failed request lands in the catch below, which skips the cache
                // update and the redraw.
                _universe = await NodeSender.SendUniverseNum(_refreshCts);
                var status = Bridge.Runtime.NodeStatus;
                var artnet = status.artnet_enabled > 0;
                var sacn = status.sacn_enabled > 0;
                Logger.Info(TAG, $"artnet:{artnet}, sacn:{sacn}", nameof(Refresh));

                // The first Refresh creates the entries from the reported flags; later ones pass
                // the new flags through SetReferenceValue on the existing entries.
                if (_cache == null)
                {
                    _cache = new Cache
                    {
                        Artnet = CacheEntry<bool>.Create(artnet),
                        SACN = CacheEntry<bool>.Create(sacn),
                    };
                }
                else
                {
                    _cache.Artnet.SetReferenceValue(artnet);
                    _cache.SACN.SetReferenceValue(sacn);
                }
                UpdateView();
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e, "", nameof(Refresh));
            }
            finally
            {
                // The finally block clears the field whether the request succeeded, failed or was
                // cancelled.
                _refreshCts = null;
            }
        }

        private void UpdateView()
        {
            var status = Bridge.Runtime.NodeStatus;
            // The switches are drawn from the cache rather than from the raw status, so a toggle
            // made by the user is what gets shown.
            var artnet = _cache.Artnet.Value;
            var sacn = _cache.SACN.Value;
            _artnet.IsToggled = artnet;
            _sacn.IsToggled = sacn;

            _artnetStatusRow.IsVisible = true;
            _artnetStatus.Text = NodeTools.FormatArtnetStatus(artnet, status);

            _sacnStatusRow.IsVisible = true;
            _sacnStatus.Text = NodeTools.FormatSACNStatus(sacn, status);

            // Shows the universe returned by the most recent SendUniverseNum.
            _universeStatus.Text = $"{_universe}";
            // These two labels are optional; each is filled only when it exists.
            if (_indicatorsStatus != null)
            {
                _indicatorsStatus.Text = NodeTools.FormatIndicators(status);
            }

            _crmxPowerStatus.Text = NodeTools.FormatCrmxPower(status);

            if (_addressStatus != null)
            {
                _addressStatus.Text = NodeTools.FormatAddress(status);
            }
        }

        private void ProtocolToggledHandler(object sender, System.EventArgs e)
        {
            Logger.Info(TAG, $"", nameof(ProtocolToggledHandler));
            try
            {
                var artnet = _artnet.IsToggled;
                var sacn = _sacn.IsToggled;
                // Assigning a bool replaces each entry through CacheEntry<bool>'s implicit
                // conversion from bool.
                _cache.Artnet = artnet;
                _cache.SACN = sacn;
                // The flags are combined into one mask: both on gives ArtNet|SACN, and both off
                // sends None.
                var protocol = NodeProtocol.None;

                if (artnet)
                {
                    protocol |= NodeProtocol.ArtNet;
                }

                if (sacn)
                {
                    protocol |= NodeProtocol.SACN;
                }

                // Sent synchronously before the redraw; any exception is logged and the view is
                // not redrawn.
                NodeSender.SendProtocolSync(protocol);
                UpdateView();
            }
            catch (Exception exception)
            {
                Logger.Error(TAG, exception, "", nameof(ProtocolToggledHandler));
            }
        }

        /// <summary>
        /// Holds one cache entry for each of the two protocol switches.
        /// </summary>
        private class Cache
        {
            public CacheEntry<bool> Artnet;
            public CacheEntry<bool> SACN;
        }
    }
}
