using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JaldaLin.Keypad;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // the CRMX popups read the static current language
    [Collection("Localization")]
    public class CrmxTests
    {
        // the keypad's buttons read their font sizes from the preferences, the link-key popup the platform
        public CrmxTests()
        {
            Localization.Init("en", "en");
            SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>()
                .AddSingleton<ISystemInfo, SystemInfoImplementation>().BuildServiceProvider());
        }

        private class RecordingExecutor : ICommandExecutor
        {
            public List<int> Fixtures = new List<int>();
            public int Runtime;
            public void ExecuteSelect(List<KeypadLight> selection) => Fixtures = selection.Select(l => l.FixtureNumber).ToList();
            public void ExecuteClear() { }
            public void ExecuteStore(List<KeypadLight> selection, string name) { }
            public Task ExecuteLoad(string name) => null;
            public void ExecuteRuntime(List<KeypadLight> selection, int runtimeValue)
            {
                ExecuteSelect(selection);
                Runtime = runtimeValue;
            }
        }

        private static Input Type(params Token[] tokens)
        {
            var input = new Input();
            foreach (var token in tokens)
                KeypadInput.HandleInput(input, token, null);
            return input;
        }

        [Fact]
        public async Task Keypad_RangeWithRuntimeReachesTheLightsOfThoseFixtures()
        {
            KeypadData.Lights = Enumerable.Range(1, 9)
                .Select(n => new KeypadLight { SelmerelLightUuid = 100 + n, FixtureNumber = n, State = State.SET, SetAddr = new int[0] }).ToList();
            var input = Type(Token.D2, Token.Thru, Token.D4, Token.Plus, Token.D9, Token.Runtime, Token.D3, Token.D0);
            Assert.Equal("2 THRU 4 + 9 RUNTIME 30", input.Show());

            var executor = new RecordingExecutor();
            await CommandExecutorHelper.Execute(executor, InputCompiler.Compile(input));
            Assert.Equal(new[] { 2, 3, 4, 9 }, executor.Fixtures);
            Assert.Equal(30, executor.Runtime);
        }

        [Fact]
        public void Keypad_OnlyTokensThatContinueTheCommandAreEnabled()
        {
            var pad = new Keypad<KeypadButton>();
            KeypadInput.Validate(pad, Type(Token.D1, Token.Thru));
            Assert.False(pad.Tokens[Token.Exec].IsEnabled);
            Assert.True(pad.Tokens[Token.D5].IsEnabled);
        }

        [Fact]
        public void CrmxLinkKey_OkSavesTheKeyAndClassicModeTakesNoOddUniverse()
        {
            var popup = new CrmxLinkKeyPopup("12345678", false, 3, false);
            popup.Descendants().OfType<Button>().Single(b => b.Text == Localization.Current.general_ok).SendClicked();

            Assert.Equal(PopupResult.OK, popup.PopupResult);
            Assert.Equal("12345678", SelmerelPref.crmx_link_key);
            Assert.False(SelmerelPref.crmx_link_key_mode);
            Assert.Equal(0, SelmerelPref.crmx_link_key_universe);
        }
    }
}

namespace JaldaLin.Tests
{
    // CRMX on a simulated bridge, the core started as the splash starts it
    [Collection("SimWorld")]
    public class CrmxBridgeTests
    {
        // the core started as the splash starts it, on a new simulated world and database
        internal static Task<SimDevice.SimBridge> Start(string devices) => MainThread.Run(() => Started(devices));

        private static async Task<SimDevice.SimBridge> Started(string devices)
        {
            await WaitFor(() => !MultiUuidSenderAsync.IsBusy); // a set upload of the test before ends on its own bridge
            if (BridgeData.Current.IsConnected)
                await BridgeService.Current.Disconnect(true);
            SimDevice.SimWorld.Current = new SimDevice.SimWorld(devices);
            var services = new ServiceCollection();
            SelmerelConnectionInitializer.Init(services);
            AppInit.InitServices(services);
            DataService.Instance.Initialize(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "jaldalin-" + System.Guid.NewGuid() + ".db"), null);
            AppFeatures.Init();
            AppInit.InitLocalization();
            SelmerelPref.sp_rf_region = RadioFreqRegion.EU_0;
            SelmerelPref.sp_radiopin = 1234;
            if (BridgeService.Current == null)
            {
                AppInit.InitCore();
                AppInit.StartCore(false);
            }
            return SimDevice.SimWorld.Current.Bridges[0];
        }

        internal static Task<SimDevice.SimBridge> Connect(string devices) => MainThread.Run(() => Connected(devices));

        private static async Task<SimDevice.SimBridge> Connected(string devices)
        {
            var sim = await Start(devices);
            new Application { MainPage = new NavigationPage(new ContentPage()) };
            SystemInfo.Current.IsForeground = true;
            BridgeConnector.ConnectWithUserSelection(new Bridge(sim.Address, sim.Name, BridgeScanFlags.Bluetooth, -50) { BluetoothAddress = sim.Address }, BridgeConnector.UserSelection.Bluetooth);
            await WaitFor(() => CoreService.Current.State == CoreServiceState.Online);
            return sim;
        }

        internal static async Task WaitFor(System.Func<bool> done)
        {
            for (var i = 0; i < 200 && !done(); i++)
                await Task.Delay(100);
            Assert.True(done());
        }

        [Fact]
        public async Task CrmxOverridePower_ReachesTheConnectedBridge()
        {
            var sim = await Connect("esp32:TITAN_4711:1");

            Assert.Equal("1", await CrmxCore.OverridePower_1500(true));
            Assert.Equal("1", sim.Params[1500]);
        }

        [Fact]
        public async Task CrmxDmxTester_SendsEqualNeighbouringChannelsAsOneRange()
        {
            var sim = await Connect("esp32:TITAN_4711:1");

            CrmxDmxTester.SendSetChannel(new Dictionary<int, int> { [10] = 255, [11] = 255, [12] = 255 });

            await WaitFor(() => sim.Params.TryGetValue(1515, out var v) && v == ((12 << 18) | (10 << 8) | 255).ToString());
        }

        [Fact]
        public async Task KeypadRuntime_ReachesTheLightWithThatFixtureNumber()
        {
            var sim = await Connect("esp32:TITAN_4711:2");
            sim.Lights[1].Name = "7";
            CoreService.Current.DiscoverLights();
            await WaitFor(() => DataService.Instance.GetLights().Any(l => l.Name == "7"));

            KeypadAdapter.FromApp();
            var input = Type(Token.D7, Token.Runtime, Token.D2);
            await CommandExecutorHelper.Execute(new CommandExecutorApp(), InputCompiler.Compile(input));

            await WaitFor(() => sim.Lights[1].Params.TryGetValue(2061, out var v) && v == "65536");
            Assert.False(sim.Lights[0].Params.ContainsKey(2061));
        }

        private static Input Type(params Token[] tokens)
        {
            var input = new Input();
            foreach (var token in tokens)
                KeypadInput.HandleInput(input, token, null);
            return input;
        }
    }
}
