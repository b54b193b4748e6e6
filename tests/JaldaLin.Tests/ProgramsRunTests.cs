using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // The programs tab on a connected simulated bridge, its tiles touched where a finger touches them
    [Collection("SimWorld")]
    public class ProgramsRunTests
    {
        private static Task WaitFor(System.Func<bool> done) => CrmxBridgeTests.WaitFor(done);

        private static IProgram Tile(string name, int position, int brightness, ProgramFunction function = ProgramFunction.PGM)
        {
            var program = ProgramEntity.Create();
            program.SetDefaultValues();
            program.Name = name;
            program.Brightness = brightness;
            program.FunctionType = function;
            program.Position = position;
            program.IsTile = true;
            return program;
        }

        // the bridge connected (two lights), the tiles saved, the programs tab of the core page laid out
        private static Task<(SimDevice.SimBridge Sim, ProgramCarouselTileGrid Grid)> Start(params IProgram[] tiles) => MainThread.Run(() => Started(tiles));

        private static async Task<(SimDevice.SimBridge Sim, ProgramCarouselTileGrid Grid)> Started(IProgram[] tiles)
        {
            var sim = await CrmxBridgeTests.Connect("esp32:TITAN_4711:2");
            EffectsRepository.Init();
            var all = TargetFactory.Create();
            DataService.Instance.AddAllLightsTarget(all);
            DataService.Instance.SelectTarget(all);
            DataService.Instance.SavePrograms(tiles);
            var core = new SelmerelCorePage();
            Application.Current.MainPage = new NavigationPage(core);
            ((ISelmerelCorePage)core).ShowTab(2);
            var tab = core.Find<ProgramsTab>().Single();
            tab.Layout(new Rect(0, 0, 400, 800));
            tab.OnAppearing();
            return (sim, tab.Find<ProgramCarouselTileGrid>().Single());
        }

        private static void Touch(ProgramCarouselTileGrid grid, string tile, TouchActionType type, double down = 0)
        {
            var view = grid.Find<ProgramTileView>().First(t => t.Program?.Name == tile);
            var at = new Point(view.X + view.Width / 2, view.Y + view.Height / 2 + down);
            foreach (var touch in grid.Effects.OfType<TouchEffect>())
                touch.OnTouchAction(grid, new TouchActionEventArgs(1, type, at, new Point(0, -down), new Point(0, -down)));
        }

        private static async Task Tap(ProgramCarouselTileGrid grid, string tile)
        {
            Touch(grid, tile, TouchActionType.Pressed);
            await Task.Delay(150);
            Touch(grid, tile, TouchActionType.Released);
        }

        // a held flash tile sends its program; released, the lights get their last program back
        [Fact]
        public async Task FlashTile_HeldSendsItsProgram_ReleaseSendsTheLastProgramBack()
        {
            var flash = Tile("Flash", 1, 50);
            flash.Flash = 100;
            var (sim, grid) = await Start(Tile("Blue", 0, 100), flash);
            var light = sim.Lights[0];
            await Tap(grid, "Blue");
            await WaitFor(() => light.Params.ContainsKey(802));
            var blue = light.Params[802];

            Touch(grid, "Flash", TouchActionType.Pressed);
            await WaitFor(() => light.Params[802] != blue);
            Touch(grid, "Flash", TouchActionType.Released);

            await WaitFor(() => light.Params[802] == blue);
        }

        // a strobe flash tile sends its strobe when touched and a faster one when the finger moves away
        [Fact]
        public async Task StrobeTile_TouchSendsTheStrobe_DragRaisesIt()
        {
            var strobe = Tile("Strobe", 0, 100, ProgramFunction.STROBE);
            strobe.Strobe = 220;
            var (sim, grid) = await Start(strobe);
            Touch(grid, "Strobe", TouchActionType.Pressed);
            await WaitFor(() => sim.Lights[0].Params.TryGetValue(32, out var v) && v == "220");
            await Task.Delay(200);

            Touch(grid, "Strobe", TouchActionType.Moved, 10);

            await WaitFor(() => sim.Lights[0].Params[32] == "221");
            Touch(grid, "Strobe", TouchActionType.Released, 10);
        }

        // a new scene, placed by auto place, is a tile that sends each of its programs to its own target
        [Fact]
        public async Task SceneTile_SendsEachProgramToItsOwnTarget()
        {
            var (sim, grid) = await Start();
            var targets = new[] { 2, 3 }.Select(set => TargetFactory.Create(TargetTypes.Set, set)).ToList();
            targets.ForEach(DataService.Instance.AddSetTarget);
            sim.Lights[0].SetAddress[0] = 2;
            sim.Lights[1].SetAddress[0] = 3;
            DataService.Instance.SaveLastProgram(Tile("Red", 1, 50), new[] { targets[0] });
            DataService.Instance.SaveLastProgram(Tile("Green", 2, 75), new[] { targets[1] });
            var tab = Application.Current.MainPage.Find<ProgramsTab>().Single();
            tab.GetToolbarButtons().First().SendClicked(); // +
            var scene = ProgramEntity.Create();
            scene.FunctionType = ProgramFunction.SCENE;
            scene.Name = "Scene";
            DataService.Instance.SetNewProgram(scene, targets.Select(t => new SceneTarget { Target = t, LinkedTile = true })); // the scene page's OK
            tab.OnAppearing();
            tab.SetAutoPositionForNewProgram();
            tab.OnMessage(); // the tiles again from the database

            await Tap(grid, "Scene");

            await WaitFor(() => sim.Lights.All(l => l.Params.ContainsKey(802)));
            Assert.Equal(new[] { "80", "BF" }, sim.Lights.Select(l => l.Params[802].Substring(8, 2))); // each light has its own program's brightness (50%, 75%)
        }

        // taps on the tap sync tile send the beat they make to the lights running a chaser, and it is kept
        [Fact]
        public async Task TapSyncTile_TapsSendTheirIntervalToAChaser()
        {
            var (sim, grid) = await Start(Tile("Tap", 0, 100, ProgramFunction.TAP));
            var chaser = Tile("Chaser", 1, 100);
            chaser.RandomChaserEnabled = true;
            CoreService.Current.SendProgram(chaser);

            for (var i = 0; i < 3; i++)
            {
                await Tap(grid, "Tap");
                await Task.Delay(500);
            }

            await WaitFor(() => sim.Lights[0].Params.TryGetValue(60, out var v) && v == TapSyncHelper.Interval10ms.ToString());
            Assert.InRange(TapSyncHelper.TapSyncInterval, 500, 1000);
            Assert.Equal(TapSyncHelper.TapSyncInterval, SelmerelPref.sp_tap_sync_interval);
        }

        // with named pages, the Jump To popup finds a page by its name and the tab shows it
        [Fact]
        public async Task SearchProgramPagePopup_JumpsToTheNamedPage()
        {
            SelmerelPref.name_pages = true;
            SelmerelPref.programs_page_count = 2;
            SelmerelPref.programs_current_page = 1;
            try
            {
                var (_, grid) = await Start(Tile("Red", 0, 100));
                var page = DataService.Instance.GetProgramPage(0);
                page.Name = "Stage";
                DataService.Instance.InsertOrUpdateProgramPages(new[] { page });
                var popup = new SearchProgramPagePopup();
                popup.Find<SelmerelEntry>().Single().Text = "sta";
                await WaitFor(() => popup.Find<ListView>().Single().ItemsSource.Cast<ITileGridPage>().Count() == 1);

                var row = popup.Find<ListView>().Single().TemplatedItems.OfType<ViewCell>().Single().View;
                row.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(row);

                Assert.Equal(0, SelmerelPref.programs_current_page);
                Assert.Contains(grid.Find<ProgramTileView>(), t => t.Program?.Name == "Red" && t.IsVisible);
            }
            finally
            {
                SelmerelPref.name_pages = false;
            }
        }

        // the edit sheet's Remove Tile removes the tile that a tap selected
        [Fact]
        public async Task EditSheet_RemoveTileRemovesTheSelectedTile()
        {
            var (_, grid) = await Start(Tile("Red", 0, 100), Tile("Green", 1, 50));
            await Tap(grid, "Green");
            await WaitFor(() => grid.SelectedItems.Any());

            Dialogs.Handler = sheet => Task.FromResult(Localization.Current.grid_remove_tile);
            Application.Current.MainPage.Find<ProgramsTab>().Single().GetToolbarButtons().ElementAt(1).SendClicked(); // edit
            Dialogs.Handler = null;

            await WaitFor(() => DataService.Instance.GetPrograms().Count() == 1);
            Assert.Equal("Red", DataService.Instance.GetPrograms().Single().Name);
        }
    }
}
