using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // The targets tab's jobs on a simulated bridge, the core started as the splash starts it: the target made on the
    // "+" page is what a program tapped afterwards reaches.
    [Collection("SimWorld")]
    public class TargetsRunTests
    {
        private static Task<SimDevice.SimBridge> ConnectWithLights(int lights) => MainThread.Run(() => ConnectedWithLights(lights));

        private static async Task<SimDevice.SimBridge> ConnectedWithLights(int lights)
        {
            var sim = await CrmxBridgeTests.Connect("esp32:TITAN_4711:" + lights);
            Dialogs.Handler = r => Task.FromResult(r.Accept ?? r.Buttons.FirstOrDefault()); // the finger says yes / takes the first item
            CoreService.Current.DiscoverLights();
            await WaitFor(() => DataService.Instance.GetLights().Count() == lights);
            return sim;
        }

        private static Task WaitFor(Func<bool> done) => CrmxBridgeTests.WaitFor(done);

        private static void Tap(View view)
        {
            foreach (var type in new[] { TouchActionType.Pressed, TouchActionType.Released })
                foreach (var touch in view.Effects.OfType<TouchEffect>())
                    touch.OnTouchAction(view, new TouchActionEventArgs(1, type, Point.Zero, Point.Zero, Point.Zero));
        }

        private static T Top<T>() => (T)(object)Application.Current.MainPage.Navigation.NavigationStack.Last();

        // a program tile is tapped with only this target selected
        private static void TransmitTo(ITarget target)
        {
            DataService.Instance.DeselectAllTargets();
            DataService.Instance.SelectTarget(DataService.Instance.GetTargets().Single(t => t.Id == target.Id));
            var program = ProgramEntity.Create();
            program.SetDefaultValues();
            TransmitProgramHelper.TransmitProgram(program);
        }

        private static bool Received(SimDevice.SimLight light) => light.Params.Keys.Any(k => k == 801 || k == 802 || k == 6);

        // "+" → Sync set for each light: the chosen light gets a set of its own, and a program to it reaches only it
        [Fact]
        public async Task SoloSet_TheChosenLightAloneGetsTheProgram()
        {
            var sim = await ConnectWithLights(2);
            var page = new AddTargetPage();
            Tap(page.Find<TargetGoldButton>().Single(b => b.AutomationId == "solo_button"));
            Top<LightSelectionPage2>().Finished(DataService.Instance.GetLights().Where(l => l.Uuid == sim.Lights[0].Uuid).ToList());
            var target = DataService.Instance.GetTargets().Single(t => t.Type == TargetTypes.Set);
            await WaitFor(() => sim.Lights[0].InSet(target.SetAddress) && !sim.Lights[1].InSet(target.SetAddress));

            TransmitTo(target);

            await WaitFor(() => Received(sim.Lights[0]));
            Assert.False(Received(sim.Lights[1]));
        }

        // "+" → Flow set → choose lights: the set is saved with its lights, and a program to it reaches them
        [Fact]
        public async Task FlowSet_ChosenLightsGetTheProgram()
        {
            var sim = await ConnectWithLights(3);
            var page = new AddTargetPage();
            Tap(page.Find<TargetGoldButton>().Single(b => b.AutomationId == "flow_button"));
            Tap(Top<FlowSetAddTalkbackPage>().Find<View>().Single(b => b.AutomationId == "flow_option2_button"));
            Top<SetLightSelectionPage>().Finished(DataService.Instance.GetLights().Where(l => l.Uuid != sim.Lights[0].Uuid).ToList());
            await WaitFor(() => DataService.Instance.GetTargets().Any(t => t.Type == TargetTypes.Set && t.SetSize == 2));
            var target = DataService.Instance.GetTargets().Single(t => t.Type == TargetTypes.Set);
            await WaitFor(() => sim.Lights.Count(l => l.InSet(target.SetAddress)) == 2);

            TransmitTo(target);

            await WaitFor(() => Received(sim.Lights[1]) && Received(sim.Lights[2]));
            await WaitFor(() => Application.Current.MainPage.Navigation.NavigationStack.Count == 1); // the job ends: its set's test program is sent, back at the tab
            Assert.False(Received(sim.Lights[0]));
        }

        // "+" → Flow set → choose a light already in a set, and "No" to going on: no set is saved
        [Fact]
        public async Task FlowSet_CancelledAtTheCheckSavesNoSet()
        {
            await ConnectWithLights(1);
            var light = DataService.Instance.GetLights().Single();
            var solo = SetHelper.CreateSoloTarget(light);
            light.SetPrimary = 0;
            light.Set0Addr = solo.SetAddress;
            var page = new AddTargetPage();
            Tap(page.Find<TargetGoldButton>().Single(b => b.AutomationId == "flow_button"));
            Tap(Top<FlowSetAddTalkbackPage>().Find<View>().Single(b => b.AutomationId == "flow_option2_button"));
            var asked = false;
            Dialogs.Handler = r => { asked = true; return Task.FromResult(r.Cancel); };
            try
            {
                Top<SetLightSelectionPage>().Finished(new[] { light });

                await WaitFor(() => asked);
                Assert.Equal(solo.Id, DataService.Instance.GetTargets().Single(t => t.Type == TargetTypes.Set).Id);
            }
            finally
            {
                Dialogs.Handler = null;
            }
        }

        // "+" → Sync set for each light → choose a light already in a set, and "No" to going on: no set is saved
        [Fact]
        public async Task SoloSet_CancelledAtTheCheckSavesNoSet()
        {
            await ConnectWithLights(1);
            var light = DataService.Instance.GetLights().Single();
            light.SetPrimary = 0;
            light.Set0Addr = 1;
            var page = new AddTargetPage();
            Tap(page.Find<TargetGoldButton>().Single(b => b.AutomationId == "solo_button"));
            var asked = false;
            Dialogs.Handler = r => { asked = true; return Task.FromResult(r.Cancel); };
            try
            {
                Top<LightSelectionPage2>().Finished(new[] { light });

                await WaitFor(() => asked);
                Assert.DoesNotContain(DataService.Instance.GetTargets(), t => t.Type == TargetTypes.Set);
            }
            finally
            {
                Dialogs.Handler = null;
            }
        }

        // legacy features → a product tile: the product target reaches that product's lights
        [Fact]
        public async Task ProductTarget_ReachesTheLightsOfThatProduct()
        {
            var sim = await ConnectWithLights(2);
            var page = new AddTargetPage();
            page.Find<TextButton>().Single().SendClicked(); // show legacy features (the finger says yes)
            await WaitFor(() => page.Find<TargetGridTile>().Any());
            Tap(page.Find<TargetGridTile>().Single(t => t.TitleText == "NYX Bulb"));
            var target = DataService.Instance.GetTargets().Single(t => t.Type == TargetTypes.Product);

            TransmitTo(target);

            Assert.Equal(46, target.ProdId);
            await WaitFor(() => sim.Lights.All(Received));
        }

        // legacy features → tapping target: a program goes to the lights that were tapped (none here), not to all
        [Fact]
        public async Task TappingTarget_SendsToTheTappedLightsOnly()
        {
            var sim = await ConnectWithLights(1);
            var page = new AddTargetPage();
            page.Find<TextButton>().Single().SendClicked();
            await WaitFor(() => page.Find<TargetGoldButton>().Count() == 5);
            Tap(page.Find<TargetGoldButton>().Last());
            var target = DataService.Instance.GetTargets().Single(t => t.Type == TargetTypes.Tapping);

            TransmitTo(target);

            await WaitFor(() => sim.Params.TryGetValue(2001, out var v) && v == "4" && sim.Params.ContainsKey(802));
            Assert.False(Received(sim.Lights[0]));
        }

        // the list's brightness button → TargetBrightnessPopup: the set's lights get the new submaster
        [Fact]
        public async Task TargetBrightness_ReachesTheSetsLights()
        {
            var sim = await ConnectWithLights(2);
            var target = SetHelper.CreateSoloTarget(DataService.Instance.GetLights().First(l => l.Uuid == sim.Lights[0].Uuid));
            await MultiUuidSenderAsync.SendCommands(SetHelper.CreateSoloSetCommands(DataService.Instance.GetLights().Where(l => l.Uuid == sim.Lights[0].Uuid), new() { target.SetAddress }));
            var popup = new TargetBrightnessPopup(DataService.Instance.GetTargets().Single(t => t.Id == target.Id));

            popup.Find<SelmerelIntegerEntry>().Single().Value = 40;
            popup.Find<Button>().Last().SendClicked();

            await WaitFor(() => sim.Lights[0].Params.TryGetValue(7, out var v) && v == "102");
            Assert.False(sim.Lights[1].Params.ContainsKey(7));
        }

        // map mode's "+" with a photo from the gallery: the map keeps its background when the maps are read again
        [Fact]
        public async Task MapWithPhoto_IsKeptWithItsBackground()
        {
            await ConnectWithLights(1);
            var photo = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "stage.png");
            using (var bitmap = new SkiaSharp.SKBitmap(64, 48))
            using (var file = System.IO.File.Create(photo))
                bitmap.Encode(file, SkiaSharp.SKEncodedImageFormat.Png, 90);
            Environment.SetEnvironmentVariable("JALDALIN_PICK_FILE", photo);
            MapService.Instance.DeleteAllMaps();

            new TargetsMapView(new TargetsTab()).AddMap();
            await WaitFor(() => MapService.Instance.SelectedMap != null);
            await Task.Delay(500); // the map is being saved
            Environment.SetEnvironmentVariable("JALDALIN_PICK_FILE", null);
            MapService.Instance.Initialize();

            Assert.Equal(new System.Drawing.Size(64, 48), MapService.Instance.SelectedMap.Background.Size);
            Assert.NotEmpty(MapService.Instance.SelectedMap.Background.Data);
        }
    }
}
