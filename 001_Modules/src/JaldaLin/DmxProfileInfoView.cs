using Xamarin.Forms;
#if !NANOFRAMEWORK_1_0
using Color = Xamarin.Forms.Color;
#endif
#if !NANOFRAMEWORK_1_0 && !NANOFRAMEWORK_1_0_SENSOR_CONNECT
namespace JaldaLin
{
    public class DmxProfileInfoView : ContentView
    {
        public DmxProfileInfoView()
        {
            BackgroundColor = SelmerelColors.DarkGrayColor;
            Margin = new Thickness(0, 0, 0, 1);
            var label = new SelmerelLabel
            {
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
                VerticalTextAlignment = TextAlignment.Center,
            };
            label.SetBinding(Label.TextProperty, "Text");
            Content = label;
        }
    }
}

#endif // !NANOFRAMEWORK_1_0 && !NANOFRAMEWORK_1_0_SENSOR_CONNECT
