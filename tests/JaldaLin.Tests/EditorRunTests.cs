using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // The editor and brightness tabs on a simulated bridge whose lights keep what they are sent
    [Collection("SimWorld")]
    public class EditorRunTests
    {
        private static Task<(SimDevice.SimBridge, SelmerelCorePage)> Start(int tab)
        {
            return MainThread.Run(Open); // outside an async method: the test's awaits come back to the main thread

            async Task<(SimDevice.SimBridge, SelmerelCorePage)> Open()
            {
                var sim = await CrmxBridgeTests.Connect("esp32:TITAN_4711:2");
                EffectsRepository.Init(); // as the app's start does
                var core = new SelmerelCorePage();
                new Application { MainPage = new NavigationPage(core) };
                ((ISelmerelCorePage)core).ShowTab(tab);
                return (sim, core);
            }
        }

        private static void SelectAllLights()
        {
            var all = TargetFactory.Create(TargetTypes.All);
            DataService.Instance.AddTarget(all, true);
            DataService.Instance.SelectTarget(all);
        }

        // set 1 (the simulated lights' set) selected, on the brightness tab: its fader row
        private static BrightnessTabControl ShowSetFader(SelmerelCorePage core)
        {
            var set = TargetFactory.Create(TargetTypes.Set, 1);
            set.Name = "Set 1";
            DataService.Instance.AddTarget(set, true);
            DataService.Instance.SelectTarget(set);
            ((ISelmerelCorePage)core).ShowTab(4);
            return core.Find<BrightnessTab>().Single().Find<BrightnessTabControl>().Last();
        }

        private static Task WaitFor(System.Func<bool> done) => CrmxBridgeTests.WaitFor(done);

        private static string Rgb(SimDevice.SimLight light) =>
            string.Join(",", new[] { 12, 13, 14 }.Select(p => light.Params.TryGetValue(p, out var v) ? v : "-"));

        // a favourite colour chosen for the editor's first colour reaches the lights
        [Fact]
        public async Task EditorColour_ChosenColourReachesTheLights()
        {
            var (sim, core) = await Start(3);
            SelectAllLights();
            var editor = core.Find<EditorTab>().Single();
            await WaitFor(() => editor.Find<ColorRadioButton>().Any(b => b.Text == "C1"));
            editor.Find<ColorRadioButton>().First(b => b.Text == "C1").SendClicked();
            var selector = editor.Find<ColorSelectorView>().Single();

            foreach (var rgb in new[] { 0xFFFF0000, 0xFFFF8000 }) // the first goes with the whole program, the next alone
            {
                var favourite = DataService.Instance.CreateFavoriteColor("", new TrueColor(unchecked((int)rgb)));
                Assert.True(selector.CanUpdateColor()); // as a tap on the colour's cell does
                selector.SelectColor(favourite);
                await WaitFor(() => sim.Lights.All(l => l.Params.ContainsKey(802)));
            }

            await WaitFor(() => sim.Lights.All(l => Rgb(l) == "255,128,0"));
        }

        // the navbar's broadcast button sends the program's layers to the bridge, whose lights keep them; then it stops
        [Fact]
        public async Task LayerBroadcast_StartsSendsTheLayersAndStops()
        {
            var (sim, core) = await Start(3);
            var editor = core.Find<EditorTab>().Single();
            await WaitFor(() => editor.Find<EffectGroupSelectorView>().Any());
            var groups = editor.Find<EffectGroupSelectorView>().Single();
            groups.GroupEffectId = 999; // the layered effects' icon tapped
            groups.Changed();
            await WaitFor(() => DataService.Instance.GetNotFreeLayers().Any());
            var navbar = core.Find<CoreNavbar>().Single();
            var start = navbar.Find<ToolbarButton>().Single(b => b.ImageName == "ic_action_refresh.png");
            Assert.True(start.IsVisible);

            start.SendClicked();
            await WaitFor(() => LayersBroadcaster.Current.IsWorking);
            await WaitFor(() => !LayersBroadcaster.Current.IsWorking);

            var layers = LayersSerializer.SerializeLayers();
            Assert.All(sim.Lights, l => Assert.Equal(layers, l.Layers));
            Assert.True(start.IsVisible);
        }

        // a set's submaster, and its flash button while held, reach the lights of that set
        [Fact]
        public async Task BrightnessTab_SubmasterAndFlashReachTheSetsLights()
        {
            var (sim, core) = await Start(2);
            var row = ShowSetFader(core);

            ((Slider)row.Slider).Value = 0.4;
            await WaitFor(() => sim.Lights.All(l => l.Params.GetValueOrDefault(7) == "102"));
            foreach (var type in new[] { TouchActionType.Pressed, TouchActionType.Released })
            {
                row.FlashButton.Effects.OfType<TouchEffect>().Single().OnTouchAction(row.FlashButton, new TouchActionEventArgs(1, type, Point.Zero, Point.Zero, Point.Zero));
                var level = type == TouchActionType.Pressed ? "255" : "102";
                await WaitFor(() => sim.Lights.All(l => l.Params.GetValueOrDefault(7) == level));
            }
            await Task.Delay(1500); // the flasher sends the release five ticks long
        }

        // the master set for all lights is what the brightness tab shows again after another tab
        [Fact]
        public async Task BrightnessTab_MasterOfAllLightsStaysAfterAnotherTab()
        {
            var (sim, core) = await Start(2);
            SelectAllLights();
            ((ISelmerelCorePage)core).ShowTab(4);
            ((Slider)core.Find<BrightnessTab>().Single().Find<BrightnessTabControl>().First().Slider).Value = 0.4;
            await WaitFor(() => sim.Lights.All(l => l.Params.GetValueOrDefault(7) == "102"));

            ((ISelmerelCorePage)core).ShowTab(2);
            ((ISelmerelCorePage)core).ShowTab(4);

            Assert.Equal(0.4, ((Slider)core.Find<BrightnessTab>().Single().Find<BrightnessTabControl>().First().Slider).Value, 3);
        }

        // a value typed for a set's fader (after a double tap) reaches the lights of that set
        [Fact]
        public async Task BrightnessTab_TypedSubmasterReachesTheSetsLights()
        {
            var (sim, core) = await Start(2);
            var slider = ShowSetFader(core).Slider;
            foreach (var type in new[] { TouchActionType.Pressed, TouchActionType.Released, TouchActionType.Pressed, TouchActionType.Released })
                slider.Effects.OfType<TouchEffect>().Single().OnTouchAction(slider, new TouchActionEventArgs(1, type, Point.Zero, Point.Zero, Point.Zero));
            await WaitFor(() => core.Find<PercentageValueEntryPopup>().Any());
            var popup = core.Find<PercentageValueEntryPopup>().Single();

            var entry = popup.Find<SelmerelIntegerEntry>().Single();
            entry.Text = "30"; // typed
            entry.SendCompleted();
            popup.Find<Button>().Last().SendClicked();
            await WaitFor(() => sim.Lights.All(l => l.Params.GetValueOrDefault(7) == "77"));

            Assert.All(sim.Lights, l => Assert.Equal("77", l.Params[7]));
        }

        // a locked fader is disabled, so the phone's finger reaches it no more: a double tap opens no value popup and sends nothing
        [Fact]
        public async Task BrightnessTab_LockedFaderTakesNoDoubleTap()
        {
            var (sim, core) = await Start(2);
            ShowSetFader(core).LockButton.SendClicked();
            var screen = new Screen.PhoneScreen(new System.IO.StringReader(""), System.IO.TextWriter.Null);
            var fader = screen.Render().Split('\n').Last(l => l.Contains("] slider")).Trim().Split(']')[0].TrimStart('[');
            var context = System.Threading.SynchronizationContext.Current;
            var mainThread = Device.MainThread;
            try
            {
                new Screen.PhoneScreen(new System.IO.StringReader($"tap {fader}\ntap {fader}\nwait 1\n"), System.IO.TextWriter.Null).Run(() => { });
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
                Device.MainThread = mainThread;
                Dialogs.Handler = null;
                Dialogs.Closer = null;
            }

            Assert.Empty(core.Find<PercentageValueEntryPopup>());
            Assert.All(sim.Lights, l => Assert.False(l.Params.ContainsKey(7)));
        }

        // the blackout function turns the selected lights' master off, and on again
        [Fact]
        public async Task MasterBlackout_TogglesTheLightsMaster()
        {
            var (sim, _) = await Start(2);
            SelectAllLights();

            MasterBrightnessHelper.ToggleBlackout();
            await WaitFor(() => sim.Lights.All(l => l.Params.GetValueOrDefault(7) == "0"));
            MasterBrightnessHelper.ToggleBlackout();
            await WaitFor(() => sim.Lights.All(l => l.Params.GetValueOrDefault(7) == "255"));
        }
    }
}
