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
    public class TabsW3Tests
    {
        public TabsW3Tests()
        {
            if (Localization.Current == null)
                Localization.Init("en", "en");
            if (SelmerelContainer.Current == null)
                SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>().BuildServiceProvider());
        }

        // job 21: the targets filter popup; its OK applies the chosen type and answers what the targets tab waits for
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
    }
}
