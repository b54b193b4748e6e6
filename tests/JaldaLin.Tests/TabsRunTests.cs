using System;
using System.Linq;
using JaldaLin;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class TabsRunTests
    {
        // job 23 from the start: beside the tiles already there, "+" → Static Red Program → Auto place saves the new tile
        [Fact]
        public async System.Threading.Tasks.Task AddedProgramIsPlacedBesideTheSavedOnes()
        {
            if (Localization.Current == null)
                Localization.Init("en", "en");
            var core = await TabsW3Tests.StartApp();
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
    }
}
