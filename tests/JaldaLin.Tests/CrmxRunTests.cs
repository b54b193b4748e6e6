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
        private static Task<SimDevice.SimBridge> ConnectBox() => CrmxBridgeTests.Connect("box:AsteraBox 0815:2");

        private static Task WaitFor(System.Func<bool> done) => CrmxBridgeTests.WaitFor(done);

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

        // the TX tab's universe name entry, left before the bridge's name was read, keeps its empty text
        [Fact]
        public async Task CrmxTxTab_UniverseNameLeftBeforeItWasReadStaysEmpty()
        {
            await ConnectBox();
            var entry = new CrmxMainTxTab().Descendants().OfType<SelmerelEntry>().Single();

            entry.Focus();
            entry.Unfocus();

            Assert.Null(entry.Text);
        }
    }
}
