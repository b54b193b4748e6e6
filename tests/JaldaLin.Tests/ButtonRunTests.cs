using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // The set wizards with talkback+ off (SelmerelBox) on a simulated bridge, the core started as the splash starts it:
    // the lights whose ON/OFF buttons are pressed while they wait are the set.
    [Collection("SimWorld")]
    public class ButtonRunTests
    {
        private static bool Received(SimDevice.SimLight light) => light.Params.Keys.Any(k => k == 801 || k == 802 || k == 6);

        // "+" → Sync set, two of three lights pressed: a program to the new set reaches those two only
        [Fact]
        public async Task SyncSet_PressedLightsAloneGetTheProgram()
        {
            var sim = await CrmxBridgeTests.Connect("box:AsteraBox 0815:3");
            CoreService.Current.SetTalkback(false);
            try
            {
                var sync = new AddTargetPage().Find<TargetGoldButton>().Single(b => b.AutomationId == "sync_button");
                foreach (var type in new[] { TouchActionType.Pressed, TouchActionType.Released })
                    sync.Effects.OfType<TouchEffect>().Single().OnTouchAction(sync, new TouchActionEventArgs(1, type, Point.Zero, Point.Zero, Point.Zero));
                await CrmxBridgeTests.WaitFor(() => sim.Lights.All(l => l.Waiting != null));
                sim.Press(sim.Lights[0]);
                sim.Press(sim.Lights[1]);
                await SelmerelNavigation.Current.PopToRootAsync();

                DataService.Instance.DeselectAllTargets();
                DataService.Instance.SelectTarget(DataService.Instance.GetTargets().Single(t => t.Type == TargetTypes.Set));
                var program = ProgramEntity.Create();
                program.SetDefaultValues();
                TransmitProgramHelper.TransmitProgram(program);

                await CrmxBridgeTests.WaitFor(() => Received(sim.Lights[0]) && Received(sim.Lights[1]));
                Assert.False(Received(sim.Lights[2]));
            }
            finally
            {
                CoreService.Current.SetTalkback(true);
            }
        }
    }
}
