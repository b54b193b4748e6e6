using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JaldaLin;
using Microsoft.Extensions.DependencyInjection;
using SimDevice;
using Xunit;

namespace JaldaLin.Tests
{
    // The bridge menu on a simulated bridge (JALDALIN_DEVICES' form), the core started as the splash starts it:
    // its connect goes through BridgeService, the controller and CoreService, and the bridge's lights are found.
    [Collection("SimWorld")]
    public class BridgeRunTests
    {
        private static Task<Bridge> Start(string devices) => MainThread.Run(() => Started(devices));

        private static async Task<Bridge> Started(string devices)
        {
            var sim = await CrmxBridgeTests.Start(devices);
            return new Bridge(sim.Address, sim.Name, BridgeScanFlags.Bluetooth, -50) { BluetoothAddress = sim.Address };
        }

        private static async Task WaitFor(Func<bool> done, int seconds = 20)
        {
            for (var i = 0; i < seconds * 10 && !done(); i++)
            {
                await Task.Delay(100);
            }
            Assert.True(done());
        }

        [Fact]
        public async Task BridgeMenuConnect_ReachesTheSimulatedBridgeAndDiscoversItsLights()
        {
            var bridge = await Start("esp32:TITAN_4711:3");
            new Xamarin.Forms.Application { MainPage = new Xamarin.Forms.NavigationPage(new Xamarin.Forms.ContentPage()) };
            var popup = new BridgeContextPopup2(bridge);
            popup.OnAppearing();
            var connect = popup.Find<BridgeContextManageTab>().Single().Find<SelmerelButton>().Single(b => b.Text == "Connect");

            connect.SendClicked();

            await WaitFor(() => CoreService.Current.State == CoreServiceState.Online);
            Assert.Equal(bridge, BridgeData.Current.CurrentBridge);
            Assert.Equal("1234", SimWorld.Current.Bridges[0].Params[63]);
            CoreService.Current.DiscoverLights();
            await WaitFor(() => DataService.Instance.GetLights().Count() == 3);
        }
        [Fact]
        public async Task BridgeMenuLabel_IsSavedWithThePairedBridges()
        {
            await Start("esp32:TITAN_4711:1");
            BridgeService.Current.AddWifiBridge("127.0.0.1");
            var bridge = BridgeService.Current.GetBridges().Single(b => b.Bridge.NetworkAddress == "127.0.0.1").Bridge;
            var popup = new BridgeContextPopup2(bridge);
            popup.OnAppearing();
            var label = popup.Find<BridgeContextManageTab>().Single().Find<SelmerelEntry>().Single();

            label.Focus();
            label.Text = "Stage left";
            label.Unfocus();

            Assert.Equal("Stage left", bridge.Label);
            Assert.Contains("Stage left", SelmerelPref.paired_devices);
        }
        [Fact]
        public async Task LostLink_BridgeReconnectorConnectsTheLastBridgeAgain()
        {
            var bridge = await Start("esp32:TITAN_4711:1");
            new Xamarin.Forms.Application { MainPage = new Xamarin.Forms.NavigationPage(new Xamarin.Forms.ContentPage()) };
            SystemInfo.Current.IsForeground = true;
            BridgeConnector.ConnectWithUserSelection(bridge, BridgeConnector.UserSelection.Bluetooth);
            await WaitFor(() => CoreService.Current.State == CoreServiceState.Online);

            SimWorld.Current.Bridges[0].DropLink();

            await WaitFor(() => CoreService.Current.State != CoreServiceState.Online);
            await WaitFor(() => CoreService.Current.State == CoreServiceState.Online && SimWorld.Current.Bridges[0].IsConnected);
        }

        // Bluetooth switched off drops the bridge; switched on again, the last bridge is connected again
        [Fact]
        public async Task BluetoothOffAndOn_TheLastBridgeIsConnectedAgain()
        {
            var sim = await CrmxBridgeTests.Connect("esp32:TITAN_4711:1");
            try
            {
                global::Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Disable();
                await WaitFor(() => CoreService.Current.State != CoreServiceState.Online);
                await Task.Delay(1000); // off for a moment
            }
            finally
            {
                global::Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Enable();
            }
            await WaitFor(() => CoreService.Current.State == CoreServiceState.Online && sim.IsConnected);
        }

        // a newer firmware in the firmware folder goes to the bridge once it connects; the bridge restarts with
        // it, and the restart popup closes on the reconnect, well before its 120 s timeout
        [Fact]
        public async Task BridgeUpdate_RestartedBridgeIsBackWithTheNewFirmwareBeforeTheTimeout()
        {
            var file = Path.Combine(SelmerelFileTools.FirmwaresCurrentDirectory, "TITAN_BTB_ESP32_5.16.0.U_SELMEREL_2026-01-01_10-00.FR2");
            var sim = await CrmxBridgeTests.Start("esp32:TITAN_4711:1");
            Directory.CreateDirectory(SelmerelFileTools.FirmwaresCurrentDirectory);
            File.WriteAllBytes(file, new byte[] { 5, 16, 0, 38, 2 }.Concat(Enumerable.Range(0, 59).Select(i => (byte)i)).ToArray());
            ProductRepositoryHelper.Init();
            SelmerelPref.remind_box_update_timestamp = 0;
            await TabsTests.StartApp(); // its page shows the popups
            try
            {
                SystemInfo.Current.IsForeground = true;
                BridgeConnector.ConnectWithUserSelection(new Bridge(sim.Address, sim.Name, BridgeScanFlags.Bluetooth, -50) { BluetoothAddress = sim.Address }, BridgeConnector.UserSelection.Bluetooth);
                await WaitFor(() => SelmerelNavigation.Current.FindFirst<BridgeUpdateRebootPopup>() != null);

                await WaitFor(() => SelmerelNavigation.Current.FindFirst<BridgeUpdateRebootPopup>() == null, 90);
                await WaitFor(() => CoreService.Current.State == CoreServiceState.Online);
                Assert.Equal("V5.16.0.U", sim.Version);
            }
            finally
            {
                File.Delete(file);
                ProductRepositoryHelper.Init();
            }
        }

        // Unpair of a bridge over Bluetooth classic (bonded by its secure socket) asks, disconnects and unbonds it
        [Fact]
        public async Task Unpair_ClassicBridgeIsConfirmedDisconnectedAndUnbonded()
        {
            var sim = await CrmxBridgeTests.Connect("box:AsteraBox 0815:1");
            var popup = new BridgeContextPopup(BridgeData.Current.CurrentBridge);
            Xamarin.Forms.Dialogs.Handler = r => Task.FromResult(r.Accept); // Yes
            try
            {
                popup.Descendants().OfType<SelmerelButton>().Single(b => b.Text == BridgeContextPopupTools.GetUnpairButtonText(BridgeData.Current.CurrentBridge)).SendClicked();

                await WaitFor(() => !sim.IsConnected && SelmerelPref.last_connected_id == "" && !BridgeService.Current.Admin.IsPaired(sim.Address));
            }
            finally
            {
                Xamarin.Forms.Dialogs.Handler = null;
            }
        }

        // the RF region popup offers every region with a universal firmware, only Russia with an RU one
        [Fact]
        public async Task RfRegion_UniversalFirmwareOffersAllRegionsRuFirmwareOnlyRussia()
        {
            RadioFreqRegion[] Regions() => new RfRegionPopup().Descendants().OfType<TextRadioButton>().Select(b => (RadioFreqRegion)b.BindingContext).ToArray();

            await CrmxBridgeTests.Connect("esp32:TITAN_4711:1");
            Assert.Equal(7, Regions().Length);

            await CrmxBridgeTests.Connect("esp32:TITAN_4711:1:V5.15.42.RU");
            Assert.Equal(new[] { RadioFreqRegion.RU_13 }, Regions());
        }

        // a reply that does not parse: the request it answered is sent again, not left to time out
        [Fact]
        public async Task GarbledReply_TheRequestIsSentAgain()
        {
            var sim = await CrmxBridgeTests.Connect("esp32:TITAN_4711:1");
            sim.Silent = true;
            try
            {
                var command = new BoxCommand();
                command.AddParam(2777, 1);
                CoreService.Current.SendCommand(command, additionalLifespan: 10000, isGeneralCommand: true);
                await WaitFor(() => sim.Params.ContainsKey(2777));
                sim.Params.Remove(2777);

                CoreService.Current.OnResponse("garbled");

                await WaitFor(() => sim.Params.ContainsKey(2777), 5);
            }
            finally
            {
                sim.Silent = false;
                CoreService.Current.ResetRequestQueue(); // the resent request, unanswered, would hold the queue for the next test
            }
        }

        // Dev Features with COMMAND DEBUGGER on; the Command Debugger opens after a connect, and s2909 typed there and sent shows the bridge's reply
        [Fact]
        public async Task CommandDebugger_ShowsTheBridgesReply()
        {
            var bridge = await Start("esp32:TITAN_4711:1");
            var core = await TabsTests.StartApp(); // its page shows the popup
            var navigation = Xamarin.Forms.Application.Current.MainPage.Navigation;
            var features = SelmerelPref.dev_features;
            try
            {
                AppFeatures.ConfigureDevFeatures();
                var popup = core.Find<FeaturesPopup>().Single();
                popup.Find<SwitchWithLabel>().Single(s => s.Label.Text == "8 COMMAND DEBUGGER").Switch.IsToggled = true;
                popup.Find<Xamarin.Forms.Button>().Single(b => b.Text == Localization.Current.general_ok).SendClicked();
                await WaitFor(() => navigation.NavigationStack.Last() is SelmerelCorePage page && page != core); // the splash restarted the app
                SystemInfo.Current.IsForeground = true;
                BridgeConnector.ConnectWithUserSelection(bridge, BridgeConnector.UserSelection.Bluetooth);
                await WaitFor(() => navigation.NavigationStack.Last() is CommandDebuggerPage);
                var debugger = (CommandDebuggerPage)navigation.NavigationStack.Last();

                Xamarin.Forms.Dialogs.Handler = r => Task.FromResult(r.Kind == Xamarin.Forms.DialogKind.Prompt ? "s2909" : "Edit Command1"); // Actions › Edit Command1, s2909 typed
                debugger.ToolbarItems.Single().Activate();
                debugger.Find<ActionCell>().Single(c => c.Text == "s2909").SendTapped();
                await WaitFor(() => debugger.Find<Xamarin.Forms.Label>().Single().Text?.Contains("<s2909>0</s2909>") == true);

                Xamarin.Forms.Dialogs.Handler = r => Task.FromResult("STOP s127 timer"); // the page's s127 timer stopped before its EXIT
                debugger.ToolbarItems.Single().Activate();
                debugger.Find<ActionCell>().Single(c => c.Text == "EXIT").SendTapped();
                await WaitFor(() => CoreService.Current.State == CoreServiceState.Online);
            }
            finally
            {
                Xamarin.Forms.Dialogs.Handler = null;
                SelmerelPref.dev_features = features; // switched off, as the popup would
                AppFeatures.Init();
            }
        }
    }
}
