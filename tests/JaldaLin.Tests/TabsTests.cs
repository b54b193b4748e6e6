using System;
using System.IO;
using System.Linq;
using JaldaLin;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class TabsTests
    {
        public TabsTests()
        {
            if (Localization.Current == null)
                Localization.Init("en", "en");
            if (SelmerelContainer.Current == null)
                SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>().BuildServiceProvider());
        }

        // the targets filter popup; its OK applies the chosen type and answers what the targets tab waits for
        [Fact]
        public void TargetsFilter_OkAppliesTheChosenTypeForTheTab()
        {
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            DataService.Instance.TargetFilter.ResetFilter();
            var popup = new TargetsFilterPopup();

            popup.Find<ImageFilterItem>().Single(i => i.Value == 1).SendClicked();
            popup.Find<Button>().Last().SendClicked();

            Assert.Equal(PopupResult.Ok, popup.PopupResult);
            Assert.Equal(new[] { 1 }, DataService.Instance.TargetFilter.Types);
            DataService.Instance.TargetFilter.ResetFilter();
        }

        // the targets filter keeps the sets of the chosen type (a sync set is of size 1, a flow set larger)
        [Fact]
        public void TargetsFilter_KeepsTheSetsOfTheChosenType()
        {
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            foreach (var (name, size) in new[] { ("Sync", 1), ("Flow", 5) })
            {
                var set = TargetFactory.Create();
                (set.Name, set.SetSize) = (name, size);
                DataService.Instance.AddSetTarget(set);
            }
            DataService.Instance.TargetFilter.Types.Add(TargetFilter.FilterTargetTypes.SyncSet);

            Assert.Equal(new[] { "Sync" }, DataService.Instance.GetFilteredAndSortedTargets().Select(t => t.Name));
            DataService.Instance.TargetFilter.ResetFilter();
        }

        private static async System.Threading.Tasks.Task WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 100 && !done(); i++)
                await System.Threading.Tasks.Task.Delay(100);
        }

        // a finger taps the view (at a point of it)
        private static void Tap(View view, Point at = default)
        {
            foreach (var type in new[] { TouchActionType.Pressed, TouchActionType.Released })
                foreach (var touch in view.Effects.OfType<TouchEffect>())
                    touch.OnTouchAction(view, new TouchActionEventArgs(1, type, at, at, Point.Zero));
        }

        internal static System.Threading.Tasks.Task<SelmerelCorePage> StartApp() => MainThread.Run(() => System.Threading.Tasks.Task.FromResult(Started()));

        private static SelmerelCorePage Started()
        {
            var services = new ServiceCollection();
            SelmerelConnectionInitializer.Init(services);
            AppInit.InitServices(services);
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            EffectsRepository.Init(); // as the splash page does
            if (CoreService.Current == null)
            {
                AppInit.InitCore(); // then the core starts, as the splash starts it
                AppInit.StartCore(false);
            }
            var core = new SelmerelCorePage();
            new Application { MainPage = new NavigationPage(core) };
            return core;
        }

        // tapping a program tile on the programs tab sends the program through CoreService
        [Fact]
        public async System.Threading.Tasks.Task ProgramsTab_TappedTileIsSent()
        {
            var core = await StartApp();
            var program = ProgramEntity.Create();
            program.SetDefaultValues();
            program.Name = "Red";
            program.EffectId = 7;
            program.IsTile = true;
            DataService.Instance.SavePrograms(new[] { program });
            ((ISelmerelCorePage)core).ShowTab(2);
            var tab = core.Find<ProgramsTab>().Single();
            tab.Layout(new Rect(0, 0, 400, 800));
            tab.OnAppearing(); // the tiles are placed on a tab that has its size
            var tile = tab.Find<ProgramTileView>().First(t => t.Program?.Name == "Red");

            Tap(tab.Find<ProgramCarouselTileGrid>().Single(), new Point(tile.X + tile.Width / 2, tile.Y + tile.Height / 2));
            await WaitFor(() => CoreService.Current.GetCachedProgram().EffectId == 7);

            Assert.Equal(7, CoreService.Current.GetCachedProgram().EffectId);
        }

        // the programs tab's "+" page adds a blackout tile, placed as the core banner places it
        [Fact]
        public async System.Threading.Tasks.Task AddProgramPage_BlackoutTileIsPlacedOnTheProgramsTab()
        {
            var core = await StartApp();
            ((ISelmerelCorePage)core).ShowTab(2);
            var tab = core.Find<ProgramsTab>().Single();

            tab.GetToolbarButtons().First().SendClicked();
            var page = (AddProgramPage)Application.Current.MainPage.Navigation.NavigationStack.Last();
            Tap(page.Find<AddProgramButton>().Reverse().ElementAt(1)); // the function tiles end with tap sync, blackout, strobe flash
            tab.SetAutoPositionForNewProgram();

            Assert.Same(core, Application.Current.MainPage.Navigation.NavigationStack.Last());
            Assert.Contains(DataService.Instance.GetPrograms(), p => p.FunctionType == ProgramFunction.Blackout && p.IsTile);
        }

        // the editor tab's brightness slider sends the edited program through CoreService
        [Fact]
        public async System.Threading.Tasks.Task EditorTab_BrightnessSliderSendsTheProgram()
        {
            var core = await StartApp();
            ((ISelmerelCorePage)core).ShowTab(3);
            var editor = core.Find<EditorTab>().Single();
            Func<DoubleLabel> brightness = () => editor.Find<DoubleLabel>().SingleOrDefault(l => Grid.GetRow(l) == 44); // its brightness element's row
            await WaitFor(() => brightness() != null); // the editor takes its program once it appeared
            var label = brightness();
            var slider = editor.Find<CustomSlider>().Single(s => s.Parent == label.Parent && Grid.GetRow(s) == Grid.GetRow(label));

            ((Slider)slider).Value = 0.5; // a finger moves it
            await WaitFor(() => CoreService.Current.GetCachedProgram().Brightness == 50);

            Assert.Equal(BrightnessConvert.DoubleToInt100(0.5), editor.Program.Brightness);
            Assert.Equal(editor.Program.Brightness, CoreService.Current.GetCachedProgram().Brightness);
        }

        // tapping a target tile on the targets tab's grid selects the target (programs then go to it)
        [Fact]
        public async System.Threading.Tasks.Task TargetsTab_TappedTileSelectsTheTarget()
        {
            var core = await StartApp();
            var target = TargetFactory.Create();
            target.Name = "Stage left";
            DataService.Instance.AddSetTarget(target);
            ((ISelmerelCorePage)core).ShowTab(1);
            var tab = core.Find<TargetsTab>().Single();
            tab.Layout(new Rect(0, 0, 400, 800));
            tab.OnAppearing();
            var tile = tab.Find<TargetTileView>().First(t => t.Target?.Name == "Stage left");
            var wasSelected = tile.Target.IsSelected;

            Tap(tab.Find<TargetCarouselTileGrid>().Single(), new Point(tile.X + tile.Width / 2, tile.Y + tile.Height / 2));

            Assert.NotEqual(wasSelected, DataService.Instance.GetTargets().Single(t => t.Name == "Stage left").IsSelected);
        }

        // renaming the selected target from the targets tab's edit sheet
        [Fact]
        public async System.Threading.Tasks.Task TargetsTab_EditSheetRenamesTheSelectedTarget()
        {
            var core = await StartApp();
            var target = TargetFactory.Create(TargetTypes.All);
            target.Name = "Everything";
            DataService.Instance.AddAllLightsTarget(target);
            DataService.Instance.SelectTarget(DataService.Instance.GetTargets().Single());
            ((ISelmerelCorePage)core).ShowTab(1);

            Dialogs.Handler = sheet => System.Threading.Tasks.Task.FromResult(sheet.Buttons[0]); // the finger's answer: "Edit tile"
            core.Find<TargetsTab>().Single().GetToolbarButtons().ElementAt(3).SendClicked(); // edit
            await WaitFor(() => core.Find<TextEntryPopup>().Any());
            Dialogs.Handler = null;
            var popup = core.Find<TextEntryPopup>().Single();
            popup.Text = "Stage";
            popup.Find<Button>().Last().SendClicked();
            await WaitFor(() => DataService.Instance.GetTargets().Single().Name == "Stage");

            Assert.Equal("Stage", DataService.Instance.GetTargets().Single().Name);
        }

        // a scene from the programs tab's + page takes the selected target with its last program
        [Fact]
        public async System.Threading.Tasks.Task ScenePage_NewSceneTakesTheSelectedTarget()
        {
            var core = await StartApp();
            var target = TargetFactory.Create();
            DataService.Instance.AddSetTarget(target);
            target = DataService.Instance.GetTargets().Single();
            target.LastProgram = 1;
            DataService.Instance.UpdateTarget(target);
            DataService.Instance.SelectTarget(target);
            ((ISelmerelCorePage)core).ShowTab(2);
            var tab = core.Find<ProgramsTab>().Single();
            tab.GetToolbarButtons().First().SendClicked();

            Tap(((AddProgramPage)Application.Current.MainPage.Navigation.NavigationStack.Last()).Find<AddProgramButton>().Single(b => b.Find<Label>().Any(l => l.Text == "Scene")));
            var page = (ScenePage)Application.Current.MainPage.Navigation.NavigationStack.Last();
            page.SendAppearing();
            page.Find<ToolbarButton>().Single().SendClicked(); // accept
            tab.SetAutoPositionForNewProgram(); // as the core banner places it

            var scene = DataService.Instance.GetPrograms(true).Single(p => p.FunctionType == ProgramFunction.Scene);
            Assert.Equal(target.Id, DataService.Instance.GetScenePrograms(scene).Single().SetId);
        }

        // while a scene is edited, a target without a last program is selected when tapped
        [Fact]
        public async System.Threading.Tasks.Task ScenePage_EditedSceneSelectsATargetWithoutALastProgram()
        {
            await StartApp();
            DataService.Instance.AddSetTarget(TargetFactory.Create());
            var target = DataService.Instance.GetTargets().Single();
            var scene = ProgramEntity.Create();
            scene.FunctionType = ProgramFunction.Scene;
            scene.Name = "Scene";
            DataService.Instance.SavePrograms(new[] { scene });
            DataService.Instance.EditedScene = scene;
            try
            {
                var page = new ScenePage(scene);
                page.SendAppearing();
                var cell = page.Find<SceneTargetsListView>().Single().ItemsSource.Cast<SceneTargetCellViewModel>().Single(vm => vm.Target.Id == target.Id);

                cell.TargetTappedCommand.Execute(null);

                Assert.True(cell.IsSelected);
                Assert.False(cell.IsLastProgramSelected);
            }
            finally
            {
                DataService.Instance.EditedScene = null;
            }
        }

        // the lights tab's edit sheet selects all listed lights
        [Fact]
        public async System.Threading.Tasks.Task LightsTab_EditSheetSelectsAllLights()
        {
            var core = await StartApp();
            DataService.Instance.AddLights(new ILight[] { LightsTests.Light(1, "Spot 1", 10, 5), LightsTests.Light(2, "Spot 2", 10, 9) });
            DataService.Instance.SortLightsVmCollection();
            ((ISelmerelCorePage)core).ShowTab(0);

            Dialogs.Handler = sheet => System.Threading.Tasks.Task.FromResult(sheet.Buttons[0]); // the finger's answer: "Select all"
            core.Find<LightsTab>().Single().GetToolbarButtons().Single(b => b.AutomationId == "edit_button").SendClicked();
            await WaitFor(() => DataService.Instance.LightsVmCollection.All(vm => vm.IsSelected));
            Dialogs.Handler = null;

            Assert.All(DataService.Instance.LightsVmCollection, vm => Assert.True(vm.IsSelected));
            Assert.Equal(2, DataService.Instance.LightsVmCollection.Count);
        }

        // the lights tab's filter popup; its OK shows only the chosen product's lights, under the filter bar
        [Fact]
        public async System.Threading.Tasks.Task LightsTab_FilterOkShowsTheChosenProduct()
        {
            var core = await StartApp();
            DataService.Instance.LightFilter.ResetFilter();
            ((ISelmerelCorePage)core).ShowTab(0);
            core.Find<LightsTab>().Single().GetToolbarButtons().Single(b => b.AutomationId == "filter_button").SendClicked();
            var popup = core.Find<LightsFilterPopup>().Single();
            var product = popup.Find<FilterTargetItem>().First();
            DataService.Instance.AddLights(new ILight[] { LightsTests.Light(1, "Spot 1", product.Value, 5), LightsTests.Light(2, "Spot 2", 0, 9) });
            DataService.Instance.SortLightsVmCollection();

            ((TapGestureRecognizer)product.GestureRecognizers[0]).SendTapped(product);
            popup.Find<Button>().Single(b => b.AutomationId == "popup_ok").SendClicked();
            await WaitFor(() => core.Find<FilterBarLayout>().Any());

            Assert.Single(core.Find<FilterBarLayout>());
            Assert.Equal(new[] { "Spot 1" }, DataService.Instance.LightsVmCollection.Select(vm => vm.Light.Name));
            DataService.Instance.LightFilter.ResetFilter();
        }

        // a map renamed from map mode's edit sheet takes the typed name
        [Fact]
        public async System.Threading.Tasks.Task MapView_RenameTakesTheTypedName()
        {
            var core = await StartApp();
            var map = MapService.Instance.AddMap("Map 1", null);
            MapService.Instance.SelectMap(map); // map mode shows it

            Dialogs.Handler = sheet => System.Threading.Tasks.Task.FromResult("Rename map"); // the finger's answer
            new MapView(map).TabEditHandler();
            await WaitFor(() => core.Find<TextEntryPopup>().Any());
            Dialogs.Handler = null;
            var popup = core.Find<TextEntryPopup>().Single();
            popup.Text = "Stage";
            popup.Find<Button>().Last().SendClicked();
            await WaitFor(() => map.Name == "Stage");

            Assert.Equal("Stage", map.Name);
            MapService.Instance.DeleteAllMaps();
        }

        // the targets tab's "+" page; tapping "All lights" creates that target
        [Fact]
        public async System.Threading.Tasks.Task AddTargetPage_AllLightsCreatesTheTarget()
        {
            await StartApp();
            var page = new AddTargetPage();

            Tap(page.Find<TargetGoldButton>().First());

            Assert.Contains(DataService.Instance.GetTargets(), t => t.Type == TargetTypes.AllLights);
            Assert.Equal(page.Find<TargetGoldButton>().Count() - 1, new AddTargetPage().Find<TargetGoldButton>().Count()); // offered once
        }
    }
}
