using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // CRMX as BridgeView's CRMX button runs it, on a simulated SelmerelBox that keeps its CRMX state
    [Collection("SimWorld")]
    public class CrmxRunTests
    {
        private static async Task<SimDevice.SimBridge> ConnectBox()
        {
            if (BridgeData.Current.IsConnected)
                await BridgeService.Current.Disconnect(true);
            SimDevice.SimWorld.Current = new SimDevice.SimWorld("box:AsteraBox 0815:2");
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
            var sim = SimDevice.SimWorld.Current.Bridges[0];
            new Application { MainPage = new NavigationPage(new ContentPage()) };
            SystemInfo.Current.IsForeground = true;
            BridgeConnector.ConnectWithUserSelection(new Bridge(sim.Address, sim.Name, BridgeScanFlags.Bluetooth, -50) { BluetoothAddress = sim.Address }, BridgeConnector.UserSelection.Bluetooth);
            await WaitFor(() => CoreService.Current.State == CoreServiceState.Online);
            return sim;
        }

        private static async Task WaitFor(System.Func<bool> done)
        {
            for (var i = 0; i < 200 && !done(); i++)
                await Task.Delay(100);
            Assert.True(done());
        }

        [Fact]
        public async Task CrmxTxMode_IsReadBackAndLinkingLinksTheLights()
        {
            var sim = await ConnectBox();

            Assert.True(await CrmxCore.RxTxMode_1503(true));
            Assert.True(await CrmxCore.RxTxMode_1503());
            CrmxCore.Linking_1504(true);

            await WaitFor(() => sim.Lights.All(l => l.CrmxLinked));
        }

        [Fact]
        public async Task CrmxRxLinkKey_TheBridgeReportsItselfPaired()
        {
            await ConnectBox();
            Assert.False(await CrmxCore.RxTxMode_1503(false));

            CrmxCore.LinkWithKeyCommand141_1510(null, CrmxTools.GetLinkKey141Payload(false, "12345678", false, 0));

            await WaitFor(() => CoreService.Current.Status.Crmx.Paired);
        }
    }
}
