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
        private static Task<SimDevice.SimBridge> Connect() => CrmxBridgeTests.Connect("esp32:TITAN_4711:2");

        private static Task WaitFor(System.Func<bool> done) => CrmxBridgeTests.WaitFor(done);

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

        // the sidebar's FAN MODE → FAST reaches every light (param 27)
        [Fact]
        public async Task FanMode_FastReachesEveryLight()
        {
            var sim = await Connect();

            Click(new SidebarContainer(), "FAST");

            await WaitFor(() => sim.Lights.All(l => l.Params.GetValueOrDefault(27) == "5"));
        }

        // Actions for all lights → DMX configuration, address 20 sent: light 3, whose button accepts it, takes it and its fan is not switched off
        [Fact]
        public async Task DmxConfiguration_TappedLightTakesTheAddressAndKeepsItsFan()
        {
            var sim = await CrmxBridgeTests.Connect("esp32:TITAN_4711:3");
            Click(new SidebarContainer(), Localization.Current.sidebar_dmx_configuration);
            var page = SelmerelNavigation.Current.FindFirst<DmxConfiguratorPage>();
            var address = page.Find<DmxAddressNumericEntryControl>().First().AddressEntry; // "Start from", above the address offset
            address.Focus();
            address.Text = "20"; // typed
            address.Unfocus();

            Click(page, Localization.Current.general_send);
            await WaitFor(() => sim.Lights[2].Pending != null);
            Assert.True(sim.Press(sim.Lights[2]));
            Click(page, Localization.Current.general_done);
            await WaitFor(() => page.Find<Button>().Any(b => b.Text == Localization.Current.general_send)); // the send has stopped

            Assert.Equal("20", sim.Lights[2].Params.GetValueOrDefault(1));
            Assert.NotEqual("0", sim.Lights[2].Params.GetValueOrDefault(28));
        }

        // the sidebar's Reset Lights / Unpair CRMX popup sends the reset target of its switches: CRMX only (9), then CRMX and Bluetooth (11)
        [Fact]
        public async Task ResetLights_EachSwitchCombinationSendsItsOwnTarget()
        {
            var (sim, core) = await LightsRunTests.Start(2);
            SelmerelPref.reset_lights = false; // the settings switch off: on, the popup would start a layers broadcast a minute later
            SelmerelPref.reset_crmx = SelmerelPref.reset_bluetooth = false; // CRMX and Bluetooth off, which a factory reset (ResetTodo) turns on
            Click(core.Find<SidebarActionsForAllLightsView>().Single(), Localization.Current.sidebar_reset_lights_unpair_crmx);
            var popup = core.Find<SidebarResetLightsPopup>().Single();
            var switches = popup.Find<SwitchButton>().ToList(); // lights' settings, CRMX, Bluetooth

            Click(switches[1], Localization.Current.general_yes);
            await WaitFor(() => sim.Params.GetValueOrDefault(2001) == "9");
            Click(switches[2], Localization.Current.general_yes);
            await WaitFor(() => sim.Params.GetValueOrDefault(2001) == "11");
            Click(popup, Localization.Current.general_done); // ends the popup's one-minute stop timer
        }

        // the sidebar's Lock Control Panel locks the lights' panel (5002=3, 5000=1), Unlock frees it (5000=0); each alert comes after its send
        [Fact]
        public async Task ControlPanel_LockThenUnlockReachesTheLights()
        {
            var (sim, core) = await LightsRunTests.Start(2);
            DataService.Instance.AddAllLightsTarget(TargetFactory.Create()); // the target the user has selected
            DataService.Instance.EnsureAllTargetsSelected();
            var actions = core.Find<SidebarActionsForAllLightsView>().Single();

            Click(actions, Localization.Current.todo_lock_control_panel);
            await WaitFor(() => sim.Lights.All(l => l.Params.GetValueOrDefault(5002) == "3" && l.Params.GetValueOrDefault(5000) == "1"));
            Click(actions, Localization.Current.todo_unlock_control_panel);
            await WaitFor(() => sim.Lights.All(l => l.Params.GetValueOrDefault(5000) == "0"));
        }
    }
}
