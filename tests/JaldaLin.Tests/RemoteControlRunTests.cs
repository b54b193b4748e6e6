using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // the remote control's server on 127.0.0.1 hands its /api/ requests on to the registered caller APIs
    [Collection("SimWorld")]
    public class RemoteControlRunTests
    {
        // the registered remote control started on a port of the test's own; the test stops it
        private static IRemoteControl Serve()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            SelmerelPref.remotecontrol_port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var remote = SelmerelContainer.Current.Resolve<IRemoteControl>();
            remote.Start();
            return remote;
        }

        private static async Task<HttpResponseMessage> Get(IRemoteControl remote, string request)
        {
            return await new HttpClient().GetAsync(remote.GetUrl() + request);
        }

        [Fact]
        public async Task ApiLaunch_SendsTheNamedProgramToTheLights_TileIsAPng()
        {
            var sim = await CrmxBridgeTests.Connect("esp32:TITAN_4711:1");
            var all = TargetFactory.Create();
            DataService.Instance.AddAllLightsTarget(all);
            DataService.Instance.SelectTarget(all);
            var program = ProgramEntity.Create();
            program.SetDefaultValues();
            program.Name = "Blue";
            program.IsTile = true;
            DataService.Instance.SavePrograms(new[] { program });
            var remote = Serve();
            try
            {
                var answer = await Get(remote, "api/programs/launch?name=blue");

                Assert.Contains("\"Name\":\"Blue\"", await answer.Content.ReadAsStringAsync());
                await CrmxBridgeTests.WaitFor(() => sim.Lights[0].Params.ContainsKey(802));
                var tile = await Get(remote, $"api/programs/tile?uuid={DataService.Instance.GetPrograms().Single().UniqueId}&size=64");
                Assert.Equal("image/png", tile.Content.Headers.ContentType?.MediaType);
            }
            finally
            {
                remote.Stop();
            }
        }

        [Fact]
        public async Task ConnectionBridges_ListsTheConnectedBridge()
        {
            var sim = await CrmxBridgeTests.Connect("esp32:TITAN_4711:1");
            var remote = Serve();
            try
            {
                var answer = await Get(remote, "api/bridges/list");

                Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                Assert.Contains($"\"Name\":\"{sim.Name}\"", await answer.Content.ReadAsStringAsync());
            }
            finally
            {
                remote.Stop();
            }
        }

        [Fact]
        public async Task TestTap_PressesTheControlOfTheTopPage()
        {
            await CrmxBridgeTests.Start("esp32:TITAN_4711:1");
            var core = await TabsTests.StartApp();
            ((ISelmerelCorePage)core).ShowTab(1); // the targets tab
            var remote = Serve();
            try
            {
                Assert.Contains("\"navbar_add\"", await (await Get(remote, "api/test/list")).Content.ReadAsStringAsync());

                await Get(remote, "api/test/tap?id=navbar_add");

                Assert.IsType<AddTargetPage>(Application.Current.MainPage.Navigation.NavigationStack.Last());
            }
            finally
            {
                remote.Stop();
            }
        }

        [Fact]
        public async Task UnknownOrMalformedRequest_AnswersAnErrorStatus()
        {
            await CrmxBridgeTests.Start("esp32:TITAN_4711:1");
            var remote = Serve();
            try
            {
                Assert.Equal(HttpStatusCode.NotFound, (await Get(remote, "api/programs/delete")).StatusCode);
                Assert.Equal(HttpStatusCode.InternalServerError, (await Get(remote, "api/programs/launch?uuid=blue")).StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, (await Get(remote, "api/power/set")).StatusCode); // no value: nothing is powered down
            }
            finally
            {
                remote.Stop();
            }
        }
    }
}
