using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // The lights tab's jobs on the core page, with simulated lights that keep what they are sent
    [Collection("SimWorld")]
    public class LightsRunTests
    {
        private static Task WaitFor(System.Func<bool> done) => CrmxBridgeTests.WaitFor(done);

        internal static Task<(SimDevice.SimBridge, SelmerelCorePage)> Start(int lights) => MainThread.Run(() => Started(lights));

        private static async Task<(SimDevice.SimBridge, SelmerelCorePage)> Started(int lights)
        {
            var sim = await CrmxBridgeTests.Connect("esp32:TITAN_4711:" + lights);
            var core = new SelmerelCorePage();
            new Application { MainPage = new NavigationPage(core) };
            CoreService.Current.DiscoverLights();
            await WaitFor(() => DataService.Instance.GetLights().Count(l => l.NameReceived) == lights);
            return (sim, core);
        }

        private static ILight Light(SimDevice.SimLight sim) => DataService.Instance.GetLights().Single(l => l.Uuid == sim.Uuid);

        // a fixture number stands in for the name; the main name behind it (ack 17) is still renamed
        [Fact]
        public async Task FixtureNumber_StandsInForTheNameAndTheMainNameBehindItIsRenamed()
        {
            var (sim, _) = await Start(1);
            var light = Light(sim.Lights[0]);

            Assert.True(await new LightChangeNameWorker().Start(new LightChangeNameItem(light, "12", true, true, 0)));
            Assert.True(await new LightChangeNameWorker().Start(new LightChangeNameItem(light, "Stage left", false, false, 0)));

            Assert.Equal(("12", "Stage left"), (sim.Lights[0].FixtureNumber, sim.Lights[0].Name));
            Assert.Equal(("12", "Stage left", true), (light.Name, light.MainName, light.IsTemporaryName));
        }

        // a name typed in the change-name popup stays when the lock is tapped after it; OK sends it locked
        [Fact]
        public async Task ChangeName_TypedNameIsKeptWhenTheLockIsTapped()
        {
            var (sim, _) = await Start(1);
            var popup = new LightChangeNamePopup(Light(sim.Lights[0]));
            var shown = SelmerelNavigation.Current.ShowPopup(popup); // as the one-light page shows it
            var name = popup.Find<LightNameEntry>().Last(); // the fixture number's entry, then the name's
            name.Focus();
            name.Text = "Stage left"; // typed
            name.Unfocus();

            ((Grid)name.Parent).Children.OfType<SelmerelImageButton>().Single().SendClicked(); // the lock
            var pin = popup.Find<SelmerelLongEntry>().Single();
            pin.Focus();
            pin.Text = $"{sim.Lights[0].MasterPin}"; // typed
            pin.Unfocus();
            popup.Descendants().OfType<Button>().Single(b => b.Text == Localization.Current.general_ok).SendClicked();

            Assert.Equal(PopupResult.Ok, await shown);
            Assert.Equal(("Stage left", true), (sim.Lights[0].Name, sim.Lights[0].NameLocked));
        }

        // the master PIN popup's OK changes the light's PIN (the light answers with ack 200)
        [Fact]
        public async Task MasterPin_PopupChangesTheLightsPin()
        {
            var (sim, _) = await Start(1);
            var popup = new LightMasterPinPopup(sim.Lights[0].Uuid);
            var shown = SelmerelNavigation.Current.ShowPopup(popup); // as the one-light page shows it
            var pins = popup.Find<MasterPinEntry>().ToList();
            foreach (var (entry, pin) in pins.Zip(new[] { $"{sim.Lights[0].MasterPin}", "4321", "4321" }))
            {
                entry.Text = pin; // typed
                entry.SendCompleted();
            }

            popup.Descendants().OfType<Button>().Single(b => b.Text == Localization.Current.general_ok).SendClicked();

            Assert.Equal(PopupResult.Ok, await shown);
            Assert.Equal(4321u, sim.Lights[0].MasterPin);
        }

        // the service log comes in chunks (613/614), is unpacked and handed to Share
        [Fact]
        public async Task ServiceLog_IsDownloadedInChunksAndUnpacked()
        {
            var (sim, _) = await Start(1);
            foreach (var i in Enumerable.Range(1, 30))
                sim.Lights[0].Params[3000 + i] = System.Guid.NewGuid().ToString(); // a log of several 110-byte chunks
            var light = Light(sim.Lights[0]);

            await FileTransferHelper.Run(light);

            var log = File.ReadAllText(SelmerelFileTools.GetLightLogPathDecompressed($"{light.ProdId}-{light.SerialNumber}.txt"));
            Assert.Contains($"s3030={sim.Lights[0].Params[3030]}", log);
        }

        // all lights: a frame rate tapped in the sidebar's anti-flicker popup (selected, then confirmed)
        [Fact]
        public async Task AntiFlicker_FrameRateTappedInTheSidebarReachesAllLights()
        {
            var (sim, core) = await Start(2);
            DataService.Instance.AddAllLightsTarget(TargetFactory.Create(TargetTypes.All)); // the selected target, as the default show has it
            DataService.Instance.SelectTarget(DataService.Instance.GetTargets().Single());
            core.Find<SidebarButton>().Single(b => b.Text == Localization.Current.antiflicker_title).SendClicked();
            var fps = core.Find<AntiFlickerPopup>().Single().Find<CollectionView>().First();
            var row = fps.ItemViews.OfType<ScrollerLabel<float>>().Single(l => l.Value == 25f);

            foreach (var tap in new[] { 1, 2 })
            {
                row.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(row);
                await Task.Delay(300);
            }

            await WaitFor(() => sim.Lights.All(l => l.Params.GetValueOrDefault(2063) == $"{25 * 32768}"));
        }

        // one light: the PWM the light reports back (ack 14) is what the page shows
        [Fact]
        public async Task AntiFlicker_OneLightReportsThePwmItWasSent()
        {
            var (sim, _) = await Start(1);

            LightCommandSender.Pwm((long)sim.Lights[0].Uuid, new PwmData(false, false, 25, 1200));

            await WaitFor(() => Light(sim.Lights[0]).PwmFreq == 1200f && Light(sim.Lights[0]).PwmFps == 25f);
        }

        // the DMX address typed on the one-light page reaches the light, clamped, whose ack 01 reports it back (bits 8-9 in its flags)
        [Fact]
        public async Task OneLightPage_ReadsBackTheDmxAddressItWasSent()
        {
            var (sim, _) = await Start(1);
            var address = new OneLightPage(Light(sim.Lights[0])).Find<DmxAddressEntry>().Single();

            address.Focus();
            address.Text = "600"; // typed, above the last address
            address.SendCompleted();
            address.Unfocus();

            await WaitFor(() => Light(sim.Lights[0]).DmxAddress == 512);
            Assert.Equal("512", sim.Lights[0].Params[1]);
        }

        // the highlighting options' mode and colour go with the list's identify button, which switches on, then off
        [Fact]
        public async Task IdentifyOptions_GoWithTheListsIdentifyButtonOnThenOff()
        {
            var (sim, core) = await Start(1);
            ((ISelmerelCorePage)core).ShowTab(0);
            var options = new IdentifyOptionsPopup();
            options.Find<Button>().Single(b => b.Text == Localization.Current.todo_highlight).SendClicked();
            options.Find<ColorRadioButton>().ElementAt(3).SendClicked(); // blue
            var row = core.Find<LightsTab>().Single().Find<CollectionView>().Single().ItemViews.OfType<LightItemTemplate>().Single();
            var identify = row.Children.OfType<SelmerelImageButton>().Last();

            identify.SendClicked();
            await WaitFor(() => sim.Params.GetValueOrDefault(602) == $"03{sim.Lights[0].Uuid:X8}02");
            identify.SendClicked();
            await WaitFor(() => sim.Params.GetValueOrDefault(602) == $"03{sim.Lights[0].Uuid:X8}00");
        }

        // the DMX address and "turn by 180°" set on the several-lights page reach the selected lights only
        [Fact]
        public async Task SeveralLightsPage_AddressAndTurnReachOnlyTheSelectedLights()
        {
            var (sim, _) = await Start(3);
            var page = new MultiLightPage(new[] { sim.Lights[0], sim.Lights[2] }.Select(Light).ToList()); // as the magic wand opens it with lights 1 and 3 selected
            var address = page.Find<DmxAddressEntry>().Single();
            var turn = page.Find<Label>().Single(l => l.Text == Localization.Current.todo_turn_by + " 180°");

            address.Focus();
            address.Text = "300"; // typed
            address.Unfocus();
            page.Find<SwitchButton>().Single(s => Grid.GetRow(s) == Grid.GetRow(turn)).Find<Button>().Single(b => b.Text == Localization.Current.general_on).SendClicked();

            await WaitFor(() => new[] { sim.Lights[0], sim.Lights[2] }.All(l => l.Params.GetValueOrDefault(1) == "300" && l.Params.GetValueOrDefault(26) == "1"));
            Assert.False(sim.Lights[1].Params.ContainsKey(1) || sim.Lights[1].Params.ContainsKey(26));
        }

        // the auto-address page (from the several-lights page) gives consecutive addresses (footprint + offset) and fixture numbers
        [Fact]
        public async Task AutoAddress_GivesConsecutiveAddressesAndFixtureNumbers()
        {
            var (sim, _) = await Start(3);
            new MultiLightPage(sim.Lights.Select(Light).ToList()).Find<Button>().Single(b => b.Text == Localization.Current.lights_autoaddress).SendClicked();
            var page = (MultiLightAutoAddressPage)Application.Current.MainPage.Navigation.NavigationStack.Last();
            foreach (var (entry, text) in page.Find<SelmerelIntegerEntry>().Zip(new[] { "10", "101" })) // the start address, the first fixture number
            {
                entry.Focus();
                entry.Text = text; // typed
                entry.Unfocus();
            }
            page.Find<SelmerelSwitch>().Single().IsToggled = true; // fixture numbers on
            foreach (var tap in new[] { 1, 2 })
                page.Find<Button>().Single(b => b.Text == "+1").SendClicked(); // address offset 2

            var send = page.Find<Button>().Single(b => b.Text == Localization.Current.general_send);

            send.SendClicked();
            await WaitFor(() => !send.IsVisible); // the report takes its place when the numbers and addresses are sent
            Assert.Equal(new[] { "10", "16", "22" }, sim.Lights.Select(l => l.Params.GetValueOrDefault(1)));
            Assert.Equal(new[] { "101", "102", "103" }, sim.Lights.Select(l => l.FixtureNumber));
        }
    }
}
