using System;
using System.Linq;
using System.Threading.Tasks;
using JaldaLin;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class TabsRunTests
    {
        public TabsRunTests()
        {
            if (Localization.Current == null)
                Localization.Init("en", "en");
        }

        // from the start: beside the tiles already there, "+" → Static Red Program → Auto place saves the new tile
        [Fact]
        public async Task AddedProgramIsPlacedBesideTheSavedOnes()
        {
            var core = await TabsTests.StartApp();
            var red = ProgramEntity.Create();
            red.Name = "Red";
            red.IsTile = true;
            DataService.Instance.SavePrograms(new[] { red });
            ((ISelmerelCorePage)core).ShowTab(2);
            var tab = core.Find<ProgramsTab>().Single();
            tab.OnAppearing();

            tab.GetToolbarButtons().First().SendClicked();
            var page = (AddProgramPage)Application.Current.MainPage.Navigation.NavigationStack.Last();
            var button = page.Find<AddProgramButton>().First(); // Static Red Program
            foreach (var type in new[] { TouchActionType.Pressed, TouchActionType.Released })
                foreach (var touch in button.Effects.OfType<TouchEffect>())
                    touch.OnTouchAction(button, new TouchActionEventArgs(1, type, Point.Zero, Point.Zero, Point.Zero));
            tab.OnAppearing();
            tab.SetAutoPositionForNewProgram();

            Assert.Equal(2, DataService.Instance.GetPrograms().Count());
        }

        // APP SETTINGS' factory reset; Cancel on its alert keeps an added tile, OK restarts the splash with the default show's tiles
        [Fact]
        public async Task FactoryReset_CancelKeepsTheTileAndOkBringsBackTheDefaultShow()
        {
            var core = await TabsTests.StartApp();
            var evening = ProgramEntity.Create();
            evening.Name = "Evening";
            evening.IsTile = true;
            DataService.Instance.SavePrograms(new[] { evening });
            var reset = core.Find<SidebarSettingsView>().Single().Find<SidebarButton>().Single(b => b.Text == AppInfo.ToNext(Localization.Current.sidebar_factory_reset));
            try
            {
                Dialogs.Handler = alert => Task.FromResult(alert.Cancel);
                reset.SendClicked();
                await Task.Delay(1000); // an OK would restart the splash 300 ms later
                Assert.Same(core, Application.Current.MainPage.Navigation.NavigationStack.Last());
                Assert.Contains(DataService.Instance.GetPrograms(), p => p.Name == "Evening" && p.IsTile);

                Dialogs.Handler = alert => Task.FromResult(alert.Accept);
                reset.SendClicked();
                await CrmxBridgeTests.WaitFor(() => Application.Current.MainPage.Navigation.NavigationStack.Last() is SelmerelCorePage page && page != core);
            }
            finally
            {
                Dialogs.Handler = null;
            }

            Assert.Equal(new[] { "Red", "Green", "Blue", "White" }, DataService.Instance.GetPrograms().Where(p => p.IsTile).Select(p => p.Name));
        }
    }
}
