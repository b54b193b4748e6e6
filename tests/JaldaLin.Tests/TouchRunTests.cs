using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // Touches of the screen pass the main activity before the views, to the core page's global touch handler
    [Collection("DataService")]
    public class TouchRunTests
    {
        // a touch away from an open hint closes the hint
        [Fact]
        public async Task TouchAwayFromAHint_ClosesIt()
        {
            if (Localization.Current == null)
                Localization.Init("en", "en");
            var core = await TabsTests.StartApp();
            var activity = new MainActivity();
            activity.SetGlobalTouchHandler(core); // as NativeService does when the core page appears
            core.Layout(new Rect(0, 0, 400, 800));
            ((ISelmerelCorePage)core).ShowHint(Hint.Connect, null);
            for (var i = 0; i < 50 && !core.Find<HintView>().Any(); i++)
                await Task.Delay(100);
            Assert.Single(core.Find<HintView>());

            var density = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density;
            activity.DispatchTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Down, (float)(200 * density), (float)(780 * density)));

            Assert.Empty(core.Find<HintView>());
        }
    }
}
