using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class StartTests
    {
        [Fact]
        public void LauncherActivityStartsTheAppThroughTheSplashOnTheCorePage()
        {
            Assert.NotNull(Android.App.Activity.Launch(typeof(App).Assembly, null));
            Application.Current.SendStart();

            for (int i = 0; i < 100 && !(Application.Current.MainPage?.Navigation.NavigationStack.LastOrDefault() is SelmerelCorePage); i++)
                Thread.Sleep(100);

            Assert.IsType<SelmerelCorePage>(Application.Current.MainPage.Navigation.NavigationStack.Last());
            Assert.NotNull(CoreService.Current);
            // the first start left a database of the current version: the next splash keeps it instead of resetting
            Assert.Equal(SelmerelConnection.DB_VERSION, DataService.Instance.Connection.GetDatabaseVersion());
        }
    }
}
