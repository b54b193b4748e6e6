using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // The sidebar's jobs as their views and popups run them, on a simulated bridge that keeps what it is sent
    [Collection("SimWorld")]
    public class SidebarRunTests
    {
        private static Task<SimDevice.SimBridge> Connect() => CrmxW3BridgeTests.Connect("esp32:TITAN_4711:2");

        private static Task WaitFor(System.Func<bool> done) => CrmxW3BridgeTests.WaitFor(done);

        private static void Click(Element view, string text) => view.Descendants().OfType<Button>().First(b => b.Text == text).SendClicked();

        [Fact]
        public async Task RadioPin_SetWhileTheAckReceiverStopsReadsTheAcksAndReachesTheBridge()
        {
            var sim = await Connect();

            AckReceiver.Current.Stop(); // as RadioPinHelper.ShowRadioPinPopup does
            CoreService.Current.SetRadioPin_FromPopup(4321);
            CoreService.Current.SendRadioPinCommand();
            var read = Task.Run(() => AckReceiver.Current.JustReadAcks());
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(5000)));
            AckReceiver.Current.Start();

            await WaitFor(() => sim.Params.TryGetValue(63, out var pin) && pin == "4321");
        }

        [Fact]
        public async Task RadioPin_PairedLightsTakeThePinAndMovedLightsTheNewOne()
        {
            var sim = await Connect();

            Click(new RadioPinPairLightsPopup(), Localization.Current.general_ok);
            await WaitFor(() => sim.Lights.All(l => l.RadioPin == "1234"));

            new RadioPinMoveLightsPopup(4321).OnAppearing();
            await WaitFor(() => sim.Lights.All(l => l.RadioPin == "4321"));
        }

        [Fact]
        public async Task TheftAlarm_OptionsOfThePopupArmTheLights()
        {
            var sim = await Connect();
            DataService.Instance.AddAllLightsTarget(TargetFactory.Create()); // the target the user has selected
            DataService.Instance.EnsureAllTargetsSelected();
            var popup = new TheftAlarmPopup();
            Click(popup, Localization.Current.general_on); // siren on
            Click(popup, Localization.Current.general_ok);
            Assert.Equal(silent_state_t.ALARM_SIREN_ON, SelmerelPref.alarm_siren_state);

            AlarmHelper.SendTheftAlarmToAll(1);

            await WaitFor(() => sim.Lights.All(l => l.Params.GetValueOrDefault(5000) == "1" && l.Params.GetValueOrDefault(5002) == "0"));
        }

        [Fact]
        public async Task AntennaTest_CyclesColoursThenRestoresTheRfPower()
        {
            var sim = await Connect();

            AntennaTestSender.Start();
            await WaitFor(() => sim.Params.GetValueOrDefault(13) == "0"); // the timer's second colour: magenta
            AntennaTestSender.Stop();

            await WaitFor(() => sim.Params.GetValueOrDefault(2030) == "14");
        }

        [Fact]
        public async Task OnBoardLights_TakeTheNameAndMasterPins()
        {
            var sim = await Connect();

            JaldaLin.Pages.OnBoardLightsHelper.Send(1234, 4321, "Stage 7");

            await WaitFor(() => sim.Lights.All(l => l.Name == "Stage 7" && l.MasterPin == 4321));
        }

        [Fact]
        public async Task InfraredSignal_ResetIsSentUntilStopped()
        {
            var sim = await Connect();
            var popup = new SendInfraredSignalPopup();

            Click(popup, "SEND RESET INFRARED SIGNAL");
            await WaitFor(() => sim.Params.GetValueOrDefault(7009) == "859771699");
            Click(popup, Localization.Current.general_ok);

            await WaitFor(() => sim.Params.GetValueOrDefault(7009) == "0");
        }

        [Fact]
        public async Task StandbySchedule_TheBridgeKeepsTheTimeItWasGiven()
        {
            var sim = await Connect();

            SidebarEnterStandbyView.SetSchedule(UTC_ALARM_STANDBY.OFF, new StandbySchedule { Active = true, Hour = 22, Minute = 30 });

            var type = ((int)UTC_ALARM_STANDBY.OFF).ToString();
            await WaitFor(() => !sim.Execute("s5011=" + type).Contains("<s5011>0000000000000000"));
            Assert.Equal(30, SidebarEnterStandbyView.GetSchedule(UTC_ALARM_STANDBY.OFF).Minute);
        }
    }
}
